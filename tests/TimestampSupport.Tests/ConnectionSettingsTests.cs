/*
 * Drives MainForm's private nested ConnectionSettingsOperation through reflection. It hands the
 * operation an edit callback that opens a real TimestampSettingDialog and lets each test act on
 * the dialog once it is shown. Afterwards the tests check the operation's Succeeded and
 * ConnectionSettingsCanceled properties and the config XML in the shared host install. The three
 * cases are edited values being saved, a cancel, and OK pressed with nothing changed.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using TimestampSupport.Design;
using TimestampSupport.Diagnostic;
using TimestampSupport.PscanServ;
using Xunit;

namespace TimestampSupport.Tests
{
    /// <summary>
    /// The window's connection-settings step (MainForm.ConnectionSettingsOperation), editing in
    /// the timestamp settings dialog as a user would.
    /// </summary>
    [Collection("Host")]
    public class ConnectionSettingsTests
    {
        private readonly HostFixture _host;

        public ConnectionSettingsTests(HostFixture host)
        {
            _host = host;
            // Reset restores the pristine config, so values saved by an earlier test in the shared
            // collection cannot leak into this one.
            _host.Reset();
        }

        /// <summary>Runs the step; the dialog is shown for real and handled by <paramref name="user"/>.</summary>
        private static bool RunConnectionSettings(Action<TimestampSettingDialog> user, out bool canceled)
        {
            // The operation passes in the current settings and expects the edited ones back, or
            // null when the dialog closes with anything but OK; the cancel test expects that null
            // to surface as ConnectionSettingsCanceled.
            Func<TimestampServerSettings, TimestampServerSettings> edit = current =>
            {
                using (var dialog = new TimestampSettingDialog(current))
                {
                    // The user action runs from Shown, when the controls exist and the modal loop
                    // is running, so the test can type and click even though ShowDialog blocks.
                    dialog.Shown += (s, e) => user(dialog);
                    return dialog.ShowDialog() == DialogResult.OK ? dialog.TSConfig : null;
                }
            };
            // The nested type is non-public, so it is looked up by name and built with a fresh
            // DiagnosticResult and the edit function.
            var type = typeof(MainForm).GetNestedType("ConnectionSettingsOperation", BindingFlags.NonPublic);
            var operation = Activator.CreateInstance(type, new DiagnosticResult(), edit);
            // Run must finish before the two result properties are read.
            type.GetMethod("Run").Invoke(operation, null);
            canceled = (bool)type.GetProperty("ConnectionSettingsCanceled").GetValue(operation);
            return (bool)type.GetProperty("Succeeded").GetValue(operation);
        }

        private static void Click(Form dialog, string button)
        {
            ((Button)dialog.Controls[button]).PerformClick();
        }

        [Fact]
        public void EditedValues_ReachTheConfigXml()
        {
            bool succeeded = RunConnectionSettings(dialog =>
            {
                // A whitespace-only password is tried first to check that btnSet stays disabled
                // for it, before the real values are entered.
                dialog.Controls["txtPassword"].Text = " ";
                Assert.False(dialog.Controls["btnSet"].Enabled);
                dialog.Controls["txtUrl"].Text = "https://tsa2.example.test/tsa";
                dialog.Controls["txtLicense"].Text = "tsa-user2";
                dialog.Controls["txtPassword"].Text = "new-password";
                Click(dialog, "btnSet");
            }, out bool canceled);

            Assert.True(succeeded);
            Assert.False(canceled);
            var saved = TimestampServerSettings.LoadConfigForBasic(_host.ConfigPath);
            Assert.Equal("https://tsa2.example.test/tsa", saved.Url);
            Assert.Equal("tsa-user2", saved.License);
            Assert.Equal("new-password", saved.Password);
            // The raw file must hold the SecretMask-encoded form, while LoadConfigForBasic above
            // returns the plain password.
            Assert.Contains(SecretMask.Encode("new-password"), File.ReadAllText(_host.ConfigPath));
        }

        [Fact]
        public void Cancel_LeavesTheConfigXmlUntouched()
        {
            var before = File.ReadAllText(_host.ConfigPath);

            bool succeeded = RunConnectionSettings(dialog =>
            {
                dialog.Controls["txtUrl"].Text = "https://tsa2.example.test/tsa";
                Click(dialog, "btnCancel");
            }, out bool canceled);

            // Cancel still counts as success; only the canceled flag differs, and the typed URL is
            // discarded.
            Assert.True(succeeded);
            Assert.True(canceled);
            Assert.Equal(before, File.ReadAllText(_host.ConfigPath));
        }

        [Fact]
        public void UnchangedValues_WriteNothing()
        {
            // The last-write time, not the content, is compared, so any save at all is detected,
            // even one writing identical text.
            var written = File.GetLastWriteTimeUtc(_host.ConfigPath);

            bool succeeded = RunConnectionSettings(dialog => Click(dialog, "btnSet"), out bool canceled);

            Assert.True(succeeded);
            Assert.False(canceled);
            Assert.Equal(written, File.GetLastWriteTimeUtc(_host.ConfigPath));
        }
    }
}
