/*
 * Gives the CLI and the GUI one place to run each maintenance action: installing modules,
 * installing a certificate, setting up the timestamp server connection and sending diagnostics.
 * Each public method passes its argument to one operation object held in a field and returns that
 * object's int result unchanged. The result is read against ExitCode, where 0 is success, 1 is a
 * skipped step and other values are errors; E_SetBasicAuth shares the value 30 with
 * E_ConfigureTimestampServerConnection. Each action has a static description string that callers
 * put in their log lines.
 */
using System.Windows.Forms;
using TimestampSupport.Design;
using TimestampSupport.Utility;
using TimestampSupport.PscanServ;
using TimestampSupport.Operations.Cert;
using TimestampSupport.Operations.Config;
using TimestampSupport.Operations.Module;
using TimestampSupport.Diagnostic;

namespace TimestampSupport
{
    /// <summary>
    /// このツールの実働部分
    /// </summary>
    /// <remarks>
    /// <para>CLIとGUIの両方から呼び出す内容もここ</para>
    /// </remarks>
    internal partial class App
    {
        /// <summary>
        /// 終了したアプリケーションのステータスコード
        /// </summary>
        /// <remarks>
        /// 0は成功。0以外をエラーとする
        /// </remarks>
        internal static class ExitCode
        {
            /// <summary>
            /// 処理成功
            /// </summary>
            /// <remarks>
            /// 変更が発生したことを表す
            /// </remarks>
            /// <seealso cref="I_ActionSkipped"/>
            public static readonly int OK = 0;

            /// <summary>
            /// 致命的なエラー
            /// </summary>
            public static readonly int E_Fatal = -1;

            /// <summary>
            /// スキップ可能な処理のスキップ
            /// </summary>
            public static readonly int I_ActionSkipped = 1;

            /// <summary>
            /// 多重起動した
            /// </summary>
            public static readonly int E_Mutex = 2;

            /// <summary>
            /// 実行環境エラー
            /// </summary>
            public static readonly int E_Environment = 3;

            /// <summary>
            /// PScanServerがインストールされていない
            /// </summary>
            public static readonly int E_PscanServNotInstalled = 4;

            /// <summary>
            /// データバックアップエラー
            /// </summary>
            public static readonly int E_DataBackup = 5;

            /// <summary>
            /// モジュールインストールエラー
            /// </summary>
            public static readonly int E_InstallModule = 10;

            /// <summary>
            /// 証明書インストールエラー
            /// </summary>
            public static readonly int E_InstallCertificate = 20;

            /// <summary>
            /// タイムスタンプサーバー設定エラー
            /// </summary>
            public static readonly int E_ConfigureTimestampServerConnection = 30;

            /// <summary>
            /// タイムスタンプサーバーBASIC認証変更エラー
            /// </summary>
            public static readonly int E_SetBasicAuth = E_ConfigureTimestampServerConnection;
        };

        /// <summary>
        /// Each App instance creates its operation objects once, so repeated calls on one instance
        /// go to the same objects.
        /// </summary>
        private readonly ModuleUpdater _installTimestampModules = new ModuleUpdater();
        private readonly CertificateInstaller _installVelbebexCertificate = new CertificateInstaller();
        private readonly TimestampConfigurator _configureTimestampServerConnection = new TimestampConfigurator();
        private readonly DiagnosticResultReporter _sendDiagnosticResult = new DiagnosticResultReporter();

        #region Actions
        /// <summary>
        /// The description strings are static, so log text can be built without an App instance.
        /// RunHelper reads the certificate description once and uses it in both its start and
        /// result lines.
        /// </summary>
        public static readonly string InstallTimestampModulesDescription = "タイムスタンプ関連モジュールのインストール";
        /// <summary>
        /// タイムスタンプ関連モジュールのインストールを行う
        /// </summary>
        /// <remarks>
        /// 非同期には対応しないので呼び出し側で非同期に行う必要がある
        /// </remarks>
        /// <returns>実行結果のステータスコード</returns>
        public int InstallTimestampModules()
        {
            // The updater is given null as its only argument.
            return _installTimestampModules.Run(null);
        }

        public static readonly string InstallVelbebexCertificateDescription = "アマノ証明書のインストール";
        /// <summary>
        /// アマノ証明書のインストールを行う
        /// </summary>
        /// <param name="isEmbedded">呼び出し元がイメージファイル内フラグ</param>
        /// <remarks>
        /// 非同期には対応しないので呼び出し側で非同期に行う必要がある
        /// </remarks>
        /// <returns>実行結果のステータスコード</returns>
        public int InstallVelbebexCertificate(bool isEmbedded)
        {
            // isEmbedded is passed straight through, and RunHelper always passes true.
            return _installVelbebexCertificate.Run(isEmbedded);
        }

        public static readonly string ConfigureTimestampServerConnectionDescription = "タイムスタンプサーバーへの接続情報設定";
        /// <summary>
        /// タイムスタンプサーバーへの接続情報設定
        /// </summary>
        /// <returns>実行結果のステータスコード</returns>
        public int ConfigureTimestampServerConnection(PscanServ.TimestampServerSettings tsConfig)
        {
            // The settings object is forwarded unchanged, and the configurator's status is the
            // result.
            return _configureTimestampServerConnection.Run(tsConfig);
        }

        public static readonly string SendDiagnosticResultDescription = "診断結果の管理サーバ送信";
        /// <summary>
        /// 診断結果の管理サーバ送信
        /// </summary>
        /// <returns>実行結果のステータスコード</returns>
        public int SendDiagnosticResult(bool showNetworkCredential)
        {
            // showNetworkCredential is forwarded to the reporter's Report method, the only action
            // here that does not go through a Run method.
            return _sendDiagnosticResult.Report(showNetworkCredential);
        }

        #endregion
    }
}
