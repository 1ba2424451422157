/*
 * Writes timestamp server connection settings into the product configuration through
 * TimestampServerSettings.SaveConfig, with a backup around the write. Run proceeds only when given
 * TimestampServerSettings whose HasValue is true. It copies the basic-auth text file and the
 * configuration XML into a backup folder and then saves. On OK or I_ActionSkipped it deletes the
 * backup; on any other code or an exception it copies the files back. ProxyServer holds proxy
 * settings, builds their base URL and compares two instances field by field.
 */
using System;
using System.IO;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport.Operations.Config
{
    /// <summary>
    /// タイムスタンプサーバーへの接続情報に関する処理を行うクラスです。
    /// </summary>
    internal class TimestampConfigurator
    {
        /// <summary>
        /// 処理を開始します。
        /// </summary>
        /// <param name="options">パラメーターオブジェクト</param>
        /// <returns>終了コード</returns>
        public int Run(object options)
        {
            try
            {
                // タイムスタンプサーバーへの接続情報チェック
                if (options is null || !(options is TimestampServerSettings settings))
                {
                    // Null, or options of any other type, leads to a skip without touching any
                    // file.
                    Logger.Info("タイムスタンプサーバーへの接続情報の指定がないため、処理をスキップします。");
                    return App.ExitCode.I_ActionSkipped;
                }
                if (!settings.HasValue)
                {
                    // HasValue false also skips, before any backup is made.
                    Logger.Warn("URL、認証IDもしくはパスワードが不足しているため、処理をスキップします。");
                    return App.ExitCode.I_ActionSkipped;
                }

                // バックアップ
                Backup();

                // タイムスタンプサーバーへの接続情報 または プロキシ情報を書き込み
                var isLatest = CommonUtil.DiffVersions(Installation.ProductVersion, "6.0.6") >= 0;
                // isLatest is true when the installed product version is at or above the fixed
                // threshold, as compared by CommonUtil.DiffVersions. It is passed to SaveConfig
                // together with the live configuration path.
                int exitCode = TimestampServerSettings.SaveConfig(settings, PscanConfigFilePath, isLatest);

                // Only OK and I_ActionSkipped count as success; any other code restores the
                // backed-up files.
                if (exitCode != App.ExitCode.OK && exitCode != App.ExitCode.I_ActionSkipped)
                {
                    // Rollback does not delete the backup folder, so the copies remain after a
                    // failure.
                    Rollback();
                }
                else
                {
                    CleanUp();
                }

                return exitCode;
            }
            catch (Exception ex)
            {
                Logger.Error("予期せぬエラーが発生しました。", ex);
                // If the exception came before Backup created its folder, Rollback finds no folder
                // and returns without changes.
                Rollback();
                return App.ExitCode.E_ConfigureTimestampServerConnection;
            }
        }

        /// <summary>
        /// バックアップ先のディレクトリ
        /// </summary>
        private static readonly string BackupDir = Path.Combine(Installation.BackupDir, "basic");
        /// <summary>
        /// The basic-auth file lives in the program data folder and is backed up under the same
        /// name.
        /// </summary>
        private static readonly string BasicAuthFileName = "TimestampBasicAuth.txt";
        private static readonly string BasicAuthFilePath = Path.Combine(Installation.ProgramDataDir, BasicAuthFileName);
        /// <summary>
        /// This is only the name of the copy inside the backup folder; the live file's path comes
        /// from Installation.ConfigXmlRelativePath.
        /// </summary>
        private static readonly string PscanConfigFileName = "[PscanServ].xml";
        private static readonly string PscanConfigFilePath = Path.Combine(Installation.InstallDir, Installation.ConfigXmlRelativePath);

        /// <summary>
        /// バックアップを行う
        /// </summary>
        private void Backup()
        {
            // The folder must exist before the copies are written into it.
            if (!Directory.Exists(BackupDir))
            {
                Directory.CreateDirectory(BackupDir);
            }

            // 設定ファイル
            FileUtil.CopyFileIfExist(BasicAuthFilePath, Path.Combine(BackupDir, BasicAuthFileName), true);
            // Both files go to the one backup folder, which Rollback reads back from and CleanUp
            // deletes.
            FileUtil.CopyFileIfExist(PscanConfigFilePath, Path.Combine(BackupDir, PscanConfigFileName), true);
        }

        /// <summary>
        /// 処理後の後片付けを行う
        /// </summary>
        private void CleanUp()
        {
            // Deletes the backup once the save has succeeded or been skipped.
            FileUtil.DeleteDirectory(BackupDir);
        }

        /// <summary>
        /// バックアップ状態に戻す。
        /// </summary>
        private void Rollback()
        {
            // With no backup folder there is nothing to restore.
            if (!Directory.Exists(BackupDir))
            {
                return;
            }

            // Copies each backed-up file back to its original path, overwriting what SaveConfig
            // wrote.
            FileUtil.CopyFileIfExist(Path.Combine(BackupDir, BasicAuthFileName), BasicAuthFilePath, true);
            FileUtil.CopyFileIfExist(Path.Combine(BackupDir, PscanConfigFileName), PscanConfigFilePath, true);
        }
    }

    /// <summary>
    /// プロキシサーバーの情報を保持するクラスです。
    /// </summary>
    public class ProxyServer
    {
        /// <summary>
        /// プロキシが有効かどうか
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// サーバーアドレス
        /// </summary>
        public string Address { get; set; } = string.Empty;

        /// <summary>
        /// ポート番号
        /// </summary>
        public string Port { get; set; } = string.Empty;

        /// <summary>
        /// 認証が必要かどうか
        /// </summary>
        public bool IsAuthRequired { get; set; }

        /// <summary>
        /// アカウント名
        /// </summary>
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// パスワード
        /// </summary>
        public string Password { get; set; } = string.Empty;

        /// <summary>
        /// ベースとなるURLを取得する
        /// </summary>
        public string BaseUrl
        {
            get
            {
                string url = "";

                // The whole address is lowercased, not just the scheme, before the scheme check.
                string pxAddr = Address.ToLower();
                if (pxAddr.StartsWith("http://") || pxAddr.StartsWith("https://"))
                {
                    url = pxAddr;
                }
                else
                {
                    url = "http://" + pxAddr;
                }

                // An empty Port adds no colon, so the URL has no explicit port.
                if (!string.IsNullOrEmpty(Port))
                {
                    url += ":" + Port;
                }

                return url;
            }

        }

        /// <summary>
        /// インスタンスのクローンを作成します。
        /// </summary>
        public ProxyServer Clone()
        {
            // All six properties are copied. The strings are immutable, so later changes to either
            // instance do not affect the other.
            return new ProxyServer
            {
                IsEnabled = IsEnabled,
                Address = Address,
                Port = Port,
                IsAuthRequired = IsAuthRequired,
                Account = Account,
                Password = Password
            };
        }

        /// <summary>
        /// 指定したインスタンスと同じ値であるかを比較する
        /// </summary>
        public bool IsSame(ProxyServer cmp)
        {
            // プロキシを利用しない場合は同値として扱う
            if (!IsEnabled && !cmp.IsEnabled)
            {
                return true;
            }

            // cmp must not be null, since its properties are read directly. Beyond this point,
            // exactly one of the two instances has the proxy enabled, or both do.
            if (IsEnabled != cmp.IsEnabled)
            {
                return false;
            }

            // The address is compared ignoring case, but the port is compared as an exact string,
            // so "80" and "080" differ.
            if (Address.ToLower() != cmp.Address.ToLower())
            {
                return false;
            }

            if (Port != cmp.Port)
            {
                return false;
            }

            // 認証が必要ない場合は同値として扱う
            if (!IsAuthRequired && !cmp.IsAuthRequired)
            {
                return true;
            }

            if (IsAuthRequired != cmp.IsAuthRequired)
            {
                return false;
            }

            // Account and password are compared case-sensitively, and only when both instances
            // require authentication.
            if (Account != cmp.Account)
            {
                return false;
            }

            if (Password != cmp.Password)
            {
                return false;
            }

            return true;
        }
    }
}
