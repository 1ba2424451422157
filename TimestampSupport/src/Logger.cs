/*
 * Writes timestamped, level-tagged log lines to a file for each run, and holds records in a static
 * queue whenever they cannot be written yet. Until Setup creates the single instance, every record
 * is queued. After that, each call takes a named system-wide mutex, writes every queued record
 * that passes the level filter, then the current one, and clears the queue. Filtering happens at
 * write time, so records queued before Setup are judged by the level that Setup set. CopyToNormal,
 * called at exit, moves the timestamped file onto a fixed name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport
{
    /// <summary>
    /// ロガー
    /// </summary>
    /// <remarks>
    /// ファイル出力は複数行書き込み可能だが、出力先のファイルパスが異なるため、
    /// 各行をキューイングする。
    /// </remarks>
    internal class Logger
    {
        #region Class

        /// <summary>
        /// キュー内に出力情報を内包するクラス
        /// </summary>
        private class LogBuffer
        {
            /// <summary>
            /// Message already holds the formatted lines from CreateLogMessage, so a queued record
            /// keeps the time it was logged, not the time it is written.
            /// </summary>
            public Level LogLevel;
            public string Message;

            public LogBuffer(Level level, string message)
            {
                LogLevel = level;
                Message = message;
            }
        }

        #endregion

        #region Fields

        /// <summary>
        /// The Global\ prefix makes the mutex name visible across sessions, so separate processes
        /// of this tool take turns writing.
        /// </summary>
        public static readonly string MUTEX_NAME = @"Global\TimestampSupport.Logging";

        /// <summary>
        /// 本クラスのインスタンス
        /// </summary>
        private static Logger _instance = null;

        /// <summary>
        /// ログバッファ
        /// </summary>
        private static readonly Queue<LogBuffer> _logBuffer = new Queue<LogBuffer>();

        /// <summary>
        /// ログ出力レベル
        /// </summary>
        private Level _logLevel;

        /// <summary>
        /// ログ出力先
        /// </summary>
        private string _outputDir;

        /// <summary>
        /// ログファイル名用のプリフィクス（実行ファイル名）
        /// </summary>
        private readonly string _outputFilePrefix;

        /// <summary>
        /// ログファイル名フォーマット
        /// </summary>
        private readonly string _outputFileSuffixFormat = "yyyyMMddHHmmss";

        /// <summary>
        /// 出力先ファイルパス
        /// </summary>
        private readonly string _outputFilePath;

        /// <summary>
        /// ロールバック後のファイルパス
        /// </summary>
        /// <remarks>
        /// サポートツールを通常実行した場合は、一時ファイルからこのファイルにコピーする。
        /// WPIからはTEMP配下なので本処理は不要。
        /// </remarks>
        private readonly string _outputNormalFilePath;

        #endregion

        #region Enums

        /// <summary>
        /// ログレベル
        /// </summary>
        public enum Level
        {
            /// <summary>
            /// Order matters: comparisons treat Debug as lowest and Error as highest, and a record
            /// is written when the configured level is less than or equal to its own.
            /// </summary>
            Debug,
            Info,
            Warn,
            Error
        }

        #endregion

        #region Methods

        /// <summary>
        /// 本クラスの初期化
        /// </summary>
        /// <param name="logLevel">ログ出力レベル</param>
        /// <param name="outputDir">ログ出力先</param>
        private Logger(Level logLevel, string outputDir)
        {
            _logLevel = logLevel;
            _outputDir = outputDir;
            _outputFilePrefix = Path.GetFileNameWithoutExtension(System.Windows.Forms.Application.ExecutablePath);
            // The file name is the executable's name without extension, an underscore, then the
            // construction time as 14 digits in yyyyMMddHHmmss form, and .log.
            _outputFilePath = Path.Combine(outputDir, $@"{_outputFilePrefix}_{DateTime.Now.ToString(_outputFileSuffixFormat)}.log");
            // This is the fixed-name target that CopyToNormal overwrites.
            _outputNormalFilePath = Path.Combine(outputDir, $@"{_outputFilePrefix}.log");
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <remarks>
        /// ログ出力先が未指定の場合はプログラムデータ配下に出力する
        /// </remarks>
        /// <param name="logLevel">ログ出力レベル</param>
        /// <param name="outputDir">ログ出力先</param>
        public static void Setup(Level logLevel = Level.Info, string outputDir = "")
        {
            // Both null and empty select the default folder under the program data directory.
            if (string.IsNullOrEmpty(outputDir))
            {
                outputDir = Path.Combine(Installation.ProgramDataDir, "Standalone/TimestampSupport/Log");
            }
            // An exception here goes to the caller, and Program's try block turns it into E_Fatal.
            Directory.CreateDirectory(outputDir);

            if (_instance == null)
            {
                _instance = new Logger(logLevel, outputDir);
            }
            else
            {
                // A second Setup changes only the level and the directory that OutputLog checks.
                // The file paths stay as the first call set them.
                _instance._logLevel = logLevel;
                _instance._outputDir = outputDir;
            }
        }

        #region Output

        public static void Info(string message)
        {
            Output(Level.Info, message);
        }

        public static void Error(string message, Exception ex = null)
        {
            if (ex == null)
            {
                Output(Level.Error, $"{message}");
            }
            else
            {
                // The exception text comes after a newline, so CreateLogMessage splits it, stack
                // trace included, into one prefixed line per row.
                Output(Level.Error, $"{message}\n{ex}");
            }
        }

        public static void Warn(string message, Exception ex = null)
        {
            if (ex == null)
            {
                Output(Level.Warn, $"{message}");
            }
            else
            {
                Output(Level.Warn, $"{message}\n{ex}");
            }
        }

        /// <summary>
        /// デバック出力
        /// </summary>
        /// <param name="message"></param>
        /// <param name="ex"></param>
        public static void Debug(string message, Exception ex = null)
        {
            if (ex == null)
            {
                Output(Level.Debug, $"{message}");
            }
            else
            {
                Output(Level.Debug, $"{message}\n{ex}");
            }
        }

        #endregion

        /// <summary>
        /// 一時ファイルから、本来のファイルにコピーする。
        /// </summary>
        public static void CopyToNormal()
        {
            // Without Setup there is no file to move.
            if (_instance == null)
                return;

            // Overwriting is allowed, so the fixed-name file holds only this run's log. Any
            // failure, including a missing temp file, is swallowed so that exit handling goes on.
            try
            {
                // 一時ファイルから本来のファイルにコピー
                File.Copy(_instance._outputFilePath, _instance._outputNormalFilePath, true);
                // 一時ファイルを削除
                File.Delete(_instance._outputFilePath);
            }
            catch
            {
                // エラーは吐かない
            }
        }

        /// <summary>
        /// ログメッセージを作成する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="message">ログメッセージ</param>
        /// <returns>ログメッセージ（日付、実行ファイル名を付与）</returns>
        private static string CreateLogMessage(Level level, string message)
        {
            var dt = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss.fff");
            // Example: "a\r\nb" at Error becomes the two lines "<time>,Error,a" and
            // "<time>,Error,b", which share one timestamp. Trim drops the trailing newline, so
            // WriteLine adds exactly one.
            var lines = message.Replace("\r\n", "\n")
                               .Split(new[] { '\n' });
            var sb = new StringBuilder();
            foreach (var line in lines)
            {
                // ログフォーマット：
                // 2020/09/01 09:23:36.420,Error,There was an error connecting to the database.
                sb.AppendLine($"{dt},{level},{line}");
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// ログ出力
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="message">メッセージ</param>
        private static void Output(Level level, string message)
        {
            var log = CreateLogMessage(level, message);
            // Until Setup has run, records only build up in the queue, and the first write after
            // Setup flushes them.
            if (_instance != null)
            {
                _instance.OutputLog(level, log);
            }
            else
            {
                _logBuffer.Enqueue(new LogBuffer(level, log));
            }
        }

        /// <summary>
        /// ログ出力を実施する
        /// </summary>
        /// <param name="level">ログレベル</param>
        /// <param name="message">メッセージ</param>
        private void OutputLog(Level level, string message)
        {
            // If the mutex is not acquired, the record is queued and deferred to a later
            // successful call rather than written without the lock.
            using (var mm = new MutexManager(MUTEX_NAME, 1000))
            {
                if (mm.HasHandle == false)
                {
                    _logBuffer.Enqueue(new LogBuffer(level, message));
                    return;
                }

                try
                {
                    // The directory is created again in case it was removed after Setup.
                    if (Directory.Exists(_outputDir) == false)
                    {
                        Directory.CreateDirectory(_outputDir);
                    }

                    // The file is opened in append mode with Shift-JIS encoding. Queued records go
                    // first, so lines stay in the order they were logged.
                    using (var sw = new StreamWriter(_outputFilePath, true, Encoding.GetEncoding("shift-jis")))
                    {
                        foreach (LogBuffer item in _logBuffer)
                        {
                            // Queued records below the configured level are dropped for good here,
                            // because the queue is cleared afterwards.
                            if (_logLevel > item.LogLevel)
                                continue;

                            sw.WriteLine(item.Message);
                        }

                        if (_logLevel <= level)
                            sw.WriteLine(message);
                    }
                    // Clearing only after the writer closes keeps the records queued if opening or
                    // writing throws.
                    _logBuffer.Clear();
                }
                catch
                {
                    // After a write failure the queued records stay queued and the current record
                    // joins them, to be written with the next successful call.
                    _logBuffer.Enqueue(new LogBuffer(level, message));
                }
            }
        }

        #endregion
    }
}
