/*
 * Checks TimestampServerSettings.SaveConfig in its two formats against the host config XML. With
 * the compatible format (third argument true), the password is stored masked in the
 * velbebexPassword control. With the file-backed format (false), the id goes to
 * TimestampBasicAuth.txt under ProgramDataDir, and that file's path is stored as velbebexLicense.
 * Saved settings are loaded back and compared with IsSame, and the failure cases check that the
 * config file is left unchanged.
 */
using System.IO;
using System.Xml;
using TimestampSupport.Diagnostic;
using TimestampSupport.PscanServ;
using Xunit;

namespace TimestampSupport.Tests
{
    [Collection("Host")]
    public class TimestampServerSettingsTests
    {
        private readonly HostFixture _host;

        public TimestampServerSettingsTests(HostFixture host)
        {
            _host = host;
            _host.Reset();
        }

        /// <summary>
        /// Returns null when the control is absent, so a missing control fails the assertion
        /// instead of throwing.
        /// </summary>
        private string ControlValue(string id)
        {
            var doc = new XmlDocument();
            doc.Load(_host.ConfigPath);
            return doc.SelectSingleNode($"//control[@id='tsaDialogSettings']/panel/control[@id='{id}']")?.InnerText;
        }

        [Fact]
        public void SaveConfig_CompatibleFormat_MasksThePasswordAndLoadsItBack()
        {
            var settings = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
            // The pristine config holds the password masked, and LoadConfigForBasic hands it back
            // unmasked.
            Assert.Equal("tsa-password", settings.Password);
            settings.Url = "https://tsa2.example.test/tsa";
            settings.Password = "new-password";
            settings.Proxy.IsEnabled = true;
            settings.Proxy.Address = "proxy.example.test";
            settings.Proxy.Port = "8080";

            Assert.Equal(App.ExitCode.OK, TimestampServerSettings.SaveConfig(settings, _host.ConfigPath, true));

            Assert.StartsWith("scm1／", ControlValue("velbebexPassword"));
            Assert.DoesNotContain("new-password", File.ReadAllText(_host.ConfigPath));
            // The proxy flag and the authentication method are stored as text, "True" and "1".
            Assert.Equal("True", ControlValue("proxy"));
            Assert.Equal("1", ControlValue("authenticate_method"));
            var loaded = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
            // IsSame compares against the edited object, so every edited field, proxy included,
            // must survive the save and reload.
            Assert.True(loaded.IsSame(settings));
            Assert.False(loaded.IsMultiSetting);
        }

        [Fact]
        public void SaveConfig_FileBackedFormat_WritesTheIdToTheBasicAuthFile()
        {
            var basicAuthFile = Path.Combine(Installation.ProgramDataDir, "TimestampBasicAuth.txt");
            var settings = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
            // A plain password that looks like the masked form.
            settings.Password = "scm1／pass";
            try
            {
                Assert.Equal(App.ExitCode.OK, TimestampServerSettings.SaveConfig(settings, _host.ConfigPath, false));

                // The file holds only id=<licence>, where tsa-user is the licence read from the
                // pristine config.
                Assert.Equal("id=tsa-user", File.ReadAllText(basicAuthFile));
                Assert.Equal(basicAuthFile, ControlValue("velbebexLicense"));
                // In this format the password is written as given, so a value starting with scm1／
                // must not be taken for a masked one when loaded back.
                Assert.Equal("scm1／pass", ControlValue("velbebexPassword"));
                // A connection stored this way still counts as configured for the diagnosis.
                Assert.True(new DiagnosticInspector(_host.InstallDir).Inspect().ConnectionConfigured);
                var loaded = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
                Assert.True(loaded.IsBasicAuthFile);
                Assert.True(loaded.IsSame(settings));
            }
            finally
            {
                // RemoveBasicAuthFile cleans up so later tests start without the file.
                TimestampServerSettings.RemoveBasicAuthFile();
            }
        }

        [Fact]
        public void SaveConfig_FileBackedFormat_WritesNothingWhenTheBasicAuthFileCannotBeWritten()
        {
            var basicAuthFile = Path.Combine(Installation.ProgramDataDir, "TimestampBasicAuth.txt");
            var settings = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
            var before = File.ReadAllText(_host.ConfigPath);
            // Any earlier file is removed first, since a directory cannot be created over an
            // existing file.
            TimestampServerSettings.RemoveBasicAuthFile();
            // A folder at the file's path makes writing it fail; SaveConfig must then return
            // E_SetBasicAuth and leave the XML unsaved as well.
            Directory.CreateDirectory(basicAuthFile);
            try
            {
                Assert.Equal(App.ExitCode.E_SetBasicAuth, TimestampServerSettings.SaveConfig(settings, _host.ConfigPath, false));
                Assert.Equal(before, File.ReadAllText(_host.ConfigPath));
            }
            finally
            {
                Directory.Delete(basicAuthFile);
            }
        }

        [Fact]
        public void SaveConfig_WithoutPassword_WritesNothing()
        {
            var settings = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
            // An empty password is treated as nothing to save, not as an error.
            settings.Password = "";
            var before = File.ReadAllText(_host.ConfigPath);

            Assert.Equal(App.ExitCode.I_ActionSkipped, TimestampServerSettings.SaveConfig(settings, _host.ConfigPath, true));
            Assert.Equal(before, File.ReadAllText(_host.ConfigPath));
        }
    }
}
