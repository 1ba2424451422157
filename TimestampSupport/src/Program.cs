/*
 * Starts the tool. It takes a system-wide mutex against a second instance, parses the arguments,
 * sets up logging and checks the environment. It then either runs the certificate action without
 * UI (embedded) or opens the main form. Every path returns an App.ExitCode value through sc, which
 * the finally block also reads to decide whether to move the log to its fixed name. The Start line
 * and the argument dump are logged before Setup, so they wait in the logger's queue until the
 * first write after Setup.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TimestampSupport.Design;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport
{
    /// <summary>
    /// プログラム開始/終了処理
    /// </summary>
    public class Program
    {
        /// <summary>
        /// プロセス間排他のためのMutex名
        /// </summary>
        /// <seealso cref="MutexManager"/>
        private static readonly string MUTEX_NAME = @"Global\TimestampSupport.Core";

        /// <summary>
        /// 本プログラムの開始処理
        /// </summary>
        /// <param name="args">コマンド引数</param>
        /// <returns>終了コード</returns>
        [STAThread]
        public static int Main(string[] args)
        {
            // ステータスコード
            int sc = App.ExitCode.OK;
            // These are declared outside try so the catch and finally blocks can use them even
            // when the failure came before parsing.
            string assemblyName = string.Empty;
            bool isEmbedded = false;

            try
            {
                // アセンブリ名（メタデータ）を取得
                assemblyName = Assembly.GetExecutingAssembly().GetName().Name;

                // 二重起動排他
                using (var mutexManager = new MutexManager(MUTEX_NAME))
                {
                    // 排他開始
                    Logger.Info($@"Start {assemblyName}");

                    // コマンド引数をパースする
                    var cliOptions = new App.CliOptions(args);
                    Logger.Info(cliOptions.ToString());
                    isEmbedded = cliOptions.IsEmbedded;

                    // ロガーの初期化
                    Logger.Setup(logLevel: cliOptions.LogLevel
                                , outputDir: cliOptions.LogDir);

                    // 32bit OS(ARM含む)はサポートしていない
                    if (!CommonUtil.Is64BitOS())
                    {
                        // This check comes before the mutex result, so on a 32-bit OS a second
                        // instance reports E_Environment, not E_Mutex.
                        OutputError(isEmbedded, "32bitOSはサポートツールの実行対象外です。");
                        return sc = App.ExitCode.E_Environment;
                    }

                    // すでに多重起動している
                    if (mutexManager.HasHandle == false)
                    {
                        // The using block still owns the mutex manager, so it is disposed on this
                        // early return too.
                        OutputError(isEmbedded, "ツールの多重起動はできません。");
                        return sc = App.ExitCode.E_Mutex;
                    }

                    if (isEmbedded)
                    {
                        // Embedded mode runs only the certificate action.
                        sc = RunHelper(cliOptions);
                    }
                    else
                    {
                        sc = RunStandAlone();
                    }
                }

            }
            catch (Exception e)
            {
                // LogファイルにパスをつけていたらLogは出力できていないかも
                Logger.Error("予期せぬエラーが発生しました。", e);
                // E_Fatal in sc makes the finally block skip the rename, so a fatal run leaves its
                // timestamped log file in place.
                return sc = App.ExitCode.E_Fatal;
            }
            finally
            {
                // This runs on every exit, including the early returns and E_Fatal, so each run
                // logs an Exit line.
                Logger.Info($@"Exit {assemblyName}");

                // ネットワークドライブ環境でStandaloneの起動を失敗させないために、
                // AllUsers配下にあるログの出力は一時ファイルに書き込みし、処理終了後
                // にロールバック後のファイル名に変更する
                if ((isEmbedded && sc == App.ExitCode.OK) || (sc == App.ExitCode.I_ActionSkipped))
                {
                    // Example: an embedded run returning OK moves its file, and a standalone run
                    // returning OK keeps its timestamped file. I_ActionSkipped moves the file in
                    // either mode.
                    Logger.CopyToNormal();
                }
            }

            // ステータスコードを返す
            return sc;
        }

        #region RunMethods

        /// <summary>
        /// 非表示実行時の処理（アマノ証明書のインストールを行う）
        /// </summary>
        /// <returns>終了コード</returns>
        static int RunHelper(App.CliOptions cmdArgs)
        {
            int retval = App.ExitCode.OK;

            var app = new App();

            var actionDescription = App.InstallVelbebexCertificateDescription;
            Logger.Info($@"{actionDescription} ... 開始");
            retval = app.InstallVelbebexCertificate(isEmbedded: true);
            // I_ActionSkipped counts as success and is logged as skipped. Any other non-zero
            // result is logged as a failure with its code and becomes the exit code.
            if (retval != App.ExitCode.OK && retval != App.ExitCode.I_ActionSkipped)
            {
                Logger.Info($@"{actionDescription} ... 失敗({retval})");
            }
            else
            {
                Logger.Info($@"{actionDescription} ... {((retval == App.ExitCode.OK) ? "成功" : "スキップ")}");
            }

            return retval;
        }

        /// <summary>
        /// Standaloneモード実行時の処理
        /// </summary>
        /// <remarks>
        /// GUIを起動する
        /// </remarks>
        /// <returns>終了コード</returns>
        private static int RunStandAlone()
        {
            // インストール時のユーザーと実行ユーザーが異なる場合は実行しない
            var instUser = Installation.GetPscanServInstallUser();
            if(!string.IsNullOrEmpty(instUser))
            {
                var runUserName = Environment.UserDomainName + @"\" + Environment.UserName;
                if(runUserName.ToLower() != instUser.ToLower())
                {
                    OutputError(false, $"PscanServをインストールしたユーザで実行してください。\nインストールユーザ：{instUser}\n実行ユーザ：{runUserName}");
                    return App.ExitCode.E_Environment;
                }
            }

            // PscanServの実行中
            if (Installation.IsPscanServRunning())
            {
                OutputError(false, "PscanServの実行中は起動できません。");
                return App.ExitCode.E_Environment;
            }

            // 事前処理
            System.Windows.Forms.Application.EnableVisualStyles();
            System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);

            // フォームの実行
            System.Windows.Forms.Application.Run(new MainForm());
            // Returns OK once the form closes, whatever happened inside it.
            return App.ExitCode.OK;
        }

        #endregion

        private static void OutputError(bool isEmbedded, string message)
        {
            Logger.Error(message);

            // In embedded mode the error goes only to the log, so no dialog waits for input.
            if (!isEmbedded)
            {
                MessageBox.Show(message, @"タイムスタンプ診断・保守ツール");
            }
        }
    }
}
