/*
 * Writes seven embedded binaries into the PscanServ install folder. It first backs up whatever
 * each of them would overwrite, and restores from that backup if any write fails. Run checks the
 * install folder, clears and refills the backup folder, extracts each module, then deletes the
 * backup on success. Each stage that fails returns its own exit code, and the outer catch turns
 * any other exception into E_InstallModule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TimestampSupport.PscanServ;
using TimestampSupport.Utility;

namespace TimestampSupport.Operations.Module
{
    /// <summary>
    /// タイムスタンプ関連モジュールをPscanServのインストール先にインストールするクラスです。
    /// </summary>
    internal class ModuleUpdater
    {
        /// <summary>
        /// 置き換えるファイルのバックアップ先
        /// </summary>
        private static readonly string BackupDir = Path.Combine(Installation.BackupDir, "module");

        /// <summary>
        /// インストールするモジュール（インストール先からの相対パスと内容）
        /// </summary>
        private static Dictionary<string, byte[]> GetModules()
        {
            // Keys are paths relative to the install folder and may contain a subfolder;
            // ExtractFile and CopyFileIfExist create missing folders, so the asdts-x64 entry also
            // works where that folder does not exist yet.
            return new Dictionary<string, byte[]>
            {
                { "PDFTimestampTypeA.exe", Properties.Resources.PDFTimestampTypeA },
                { "PDFTimestampTypeA.exe.config", Properties.Resources.PDFTimestampTypeAConfig },
                { "HGTimeStamp.exe", Properties.Resources.HGTimeStamp },
                { "HGTimeStamp.exe.config", Properties.Resources.HGTimeStampConfig },
                { "SyncTS64.dll", Properties.Resources.SyncTS64 },
                { "BuildCMS.jar", Properties.Resources.BuildCMS },
                { Path.Combine("asdts-x64", "asdtstpdflibw.dll"), Properties.Resources.asdtsx64_asdtstpdflibw },
            };
        }

        /// <summary>
        /// 処理を開始します。
        /// </summary>
        /// <param name="options">パラメーターオブジェクト（使用しない）</param>
        /// <returns>終了コード</returns>
        public int Run(object options)
        {
            try
            {
                string installDir = Installation.InstallDir;
                if (string.IsNullOrEmpty(installDir) || !Directory.Exists(installDir))
                {
                    Logger.Error("PscanServのインストール先が見つかりません。");
                    return App.ExitCode.E_PscanServNotInstalled;
                }

                var modules = GetModules();

                // 置き換えるファイルをバックアップする
                try
                {
                    // Emptying the backup first matters because the restore step copies back
                    // whatever backup file exists for each key; a leftover from an earlier run
                    // would otherwise be restored.
                    FileUtil.DeleteDirectory(BackupDir);
                    foreach (var module in modules.Keys)
                    {
                        // A module not yet present in the install folder is skipped, so it has no
                        // backup copy.
                        FileUtil.CopyFileIfExist(Path.Combine(installDir, module), Path.Combine(BackupDir, module), true);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("モジュールのバックアップに失敗しました。", ex);
                    return App.ExitCode.E_DataBackup;
                }

                // モジュールをインストールする
                try
                {
                    foreach (var module in modules)
                    {
                        FileUtil.ExtractFile(module.Value, Path.Combine(installDir, module.Key));
                        Logger.Info($"モジュール {module.Key} をインストールしました。");
                    }
                }
                catch (Exception ex)
                {
                    Logger.Error("モジュールのインストールに失敗しました。バックアップから復元します。", ex);
                    // Only files that were backed up are put back; a module that did not exist
                    // before and was already written stays in place. An exception while restoring
                    // reaches the outer catch, which returns the same E_InstallModule code.
                    foreach (var module in modules.Keys)
                    {
                        FileUtil.CopyFileIfExist(Path.Combine(BackupDir, module), Path.Combine(installDir, module), true);
                    }
                    return App.ExitCode.E_InstallModule;
                }

                // The backup is removed only after every module has been written.
                FileUtil.DeleteDirectory(BackupDir);
                return App.ExitCode.OK;
            }
            catch (Exception ex)
            {
                Logger.Error("予期せぬエラーが発生しました。", ex);
                return App.ExitCode.E_InstallModule;
            }
        }
    }
}
