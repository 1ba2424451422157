using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;

namespace TimestampSupport.PscanServ
{
    /// <summary>
    /// PscanServのインストール情報
    /// </summary>
    /// <remarks>
    /// HKEY_LOCAL_MACHINE\SOFTWARE\PscanServ に記録された値を読む。値がなければ空文字（ProductIDは0）。
    /// </remarks>
    internal static class Installation
    {
        /// <summary>
        /// インストール情報のレジストリキー（HKEY_LOCAL_MACHINE配下）
        /// </summary>
        public const string RegistryKeyPath = @"SOFTWARE\PscanServ";

        /// <summary>
        /// インストール先フォルダからの設定ファイルの相対パス
        /// </summary>
        public const string ConfigXmlRelativePath = "config.xml";

        /// <summary>
        /// PscanServのプログラムデータフォルダ
        /// </summary>
        public static string ProgramDataDir => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PscanServ");

        /// <summary>
        /// リソース（証明書など）の展開先フォルダ
        /// </summary>
        public static string ResourceExtractDir => Path.Combine(ProgramDataDir, "Standalone/TimestampSupport/Resources");

        /// <summary>
        /// バックアップ先フォルダ
        /// </summary>
        public static string BackupDir => Path.Combine(ProgramDataDir, "Standalone/TimestampSupport/Backup");

        /// <summary>
        /// ツールの起動後にPscanServの起動を検知したか
        /// </summary>
        public static bool PscanServLaunched { get; set; }

        public static string InstallDir => GetValue("InstallDir");

        public static string ProductVersion => GetValue("ProductVersion");

        public static int ProductID => int.TryParse(GetValue("ProductID"), out int productId) ? productId : 0;

        /// <summary>
        /// インストールしたユーザー（"DOMAIN\user"）
        /// </summary>
        public static string GetPscanServInstallUser()
        {
            return GetValue("InstallUser");
        }

        /// <summary>
        /// インストール情報があり、バージョンが記録され、インストール先フォルダが存在するか
        /// </summary>
        public static bool IsPscanServInstalled()
        {
            // Without the key both values are empty, so the key's existence needs no check of its own.
            return !string.IsNullOrEmpty(ProductVersion) && Directory.Exists(InstallDir);
        }

        /// <summary>
        /// PscanServまたはPscanServUIが実行中か
        /// </summary>
        public static bool IsPscanServRunning()
        {
            return Process.GetProcessesByName("PscanServ").Length > 0
                || Process.GetProcessesByName("PscanServUI").Length > 0;
        }

        private static string GetValue(string name)
        {
            using (var key = Registry.LocalMachine.OpenSubKey(RegistryKeyPath))
            {
                return key?.GetValue(name)?.ToString() ?? string.Empty;
            }
        }
    }
}
