/*
 * Covers ModuleUpdater.Run's failure paths against the host install. These are a write failing
 * partway, a backup folder that cannot be created, and an install folder that does not exist, each
 * mapped to its own exit code. The first two also check that a module already in place keeps its
 * old content.
 */
using System.IO;
using TimestampSupport.Operations.Module;
using TimestampSupport.PscanServ;
using Xunit;

namespace TimestampSupport.Tests
{
    [Collection("Host")]
    public class ModuleUpdaterTests
    {
        private readonly HostFixture _host;

        public ModuleUpdaterTests(HostFixture host)
        {
            _host = host;
            _host.Reset();
        }

        [Fact]
        public void Run_WhenWritingFails_RestoresTheBackup()
        {
            var replaced = Path.Combine(_host.InstallDir, "PDFTimestampTypeA.exe");
            File.WriteAllText(replaced, "old module");
            // A folder where SyncTS64.dll should go makes its write fail after PDFTimestampTypeA.exe.
            Directory.CreateDirectory(Path.Combine(_host.InstallDir, "SyncTS64.dll"));

            // PDFTimestampTypeA.exe is written before the failure, so restoring must undo a change
            // that already happened, not merely skip one.
            Assert.Equal(App.ExitCode.E_InstallModule, new ModuleUpdater().Run(null));
            Assert.Equal("old module", File.ReadAllText(replaced));
        }

        [Fact]
        public void Run_WhenTheBackupCannotBeWritten_ReturnsDataBackupError()
        {
            var replaced = Path.Combine(_host.InstallDir, "PDFTimestampTypeA.exe");
            File.WriteAllText(replaced, "old module");
            // Occupying the backup's module path with a plain file makes creating that folder
            // fail, and the existing module must stay as it was.
            var backupDir = Path.Combine(Installation.BackupDir, "module");
            Directory.CreateDirectory(Installation.BackupDir);
            File.WriteAllText(backupDir, "a file where the backup folder should be");
            try
            {
                Assert.Equal(App.ExitCode.E_DataBackup, new ModuleUpdater().Run(null));
                Assert.Equal("old module", File.ReadAllText(replaced));
            }
            finally
            {
                // The file is removed so later runs can create the backup folder again.
                File.Delete(backupDir);
            }
        }

        [Fact]
        public void Run_WithoutInstallFolder_ReturnsNotInstalled()
        {
            // The updater finds the host through this registry value; the finally restores it
            // because every test in the collection shares the key.
            HostFixture.SetInstallValue("InstallDir", Path.Combine(_host.Root, "missing"));
            try
            {
                Assert.Equal(App.ExitCode.E_PscanServNotInstalled, new ModuleUpdater().Run(null));
            }
            finally
            {
                HostFixture.SetInstallValue("InstallDir", _host.InstallDir);
            }
        }
    }
}
