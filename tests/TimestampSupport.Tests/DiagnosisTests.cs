/*
 * Checks what MainForm's diagnosis and DiagnosticInspector conclude about the host install. This
 * covers which product versions the window accepts and whether module files meet their required
 * versions. It also covers how the config XML's server rows, service name and password form map to
 * the usage flags, ConnectionConfigured and the patch entries. Tests change the registry value or
 * the installed files and config directly, then inspect again; the constructor resets the install
 * to its pristine config with no modules.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using TimestampSupport.Design;
using TimestampSupport.Diagnostic;
using TimestampSupport.Operations.Module;
using TimestampSupport.WebApi;
using Xunit;

namespace TimestampSupport.Tests
{
    [Collection("Host")]
    public class DiagnosisTests
    {
        private readonly HostFixture _host;

        public DiagnosisTests(HostFixture host)
        {
            _host = host;
            _host.Reset();
        }

        /// <summary>
        /// The range includes 5.9 and excludes 6.1. 5.10.0 passes because parts compare as numbers
        /// (10 &gt; 9, where a text compare would fail it). 5.8.99 fails on its second part, 8 &lt;
        /// 9.
        /// </summary>
        [Theory]
        [InlineData("5.9", "Succeeded")]
        [InlineData("5.10.0", "Succeeded")]
        [InlineData("6.0.9", "Succeeded")]
        [InlineData("5.8.99", "NotSupportedVersion")]
        [InlineData("6.1.0", "NotSupportedVersion")]
        public void WindowDiagnosis_AcceptsOnlyVersionsFrom590Below610(string productVersion, string expectedStatus)
        {
            // The registry key is shared by the whole collection, so the finally puts back 6.0.6,
            // the productVersion ReportTests expect.
            HostFixture.SetInstallValue("ProductVersion", productVersion);
            try
            {
                using (var form = new MainForm())
                {
                    // RunDiagnostic is private and its result type is not named here, so Status is
                    // read by reflection and compared by its ToString name.
                    var result = typeof(MainForm).GetMethod("RunDiagnostic", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);
                    Assert.Equal(expectedStatus, result.GetType().GetProperty("Status").GetValue(result).ToString());
                }
            }
            finally
            {
                HostFixture.SetInstallValue("ProductVersion", "6.0.6");
            }
        }

        [Fact]
        public void ModuleUpdate_ThenDiagnosis_ChecksFileVersionsPartByPart()
        {
            // A freshly reset install has no modules, so the first inspection reports them
            // missing.
            Assert.False(new DiagnosticInspector(_host.InstallDir).Inspect().ModuleInstalled);

            // ModuleUpdater finds the host folder through the install's registry key, which the
            // fixture points at InstallDir.
            Assert.Equal(App.ExitCode.OK, new ModuleUpdater().Run(null));
            var result = new DiagnosticInspector(_host.InstallDir).Inspect();
            Assert.True(result.ModuleInstalled);
            // The placeholder reports "2.0.1.0", which meets the required "2.0.1".
            Assert.Equal("2.0.1.0", result.Patches.Single(p => p.Name == "PDFTimestampTypeA.exe").Value);

            // SyncTS64.dll carries 1.0.2, older than the 2.0.1 that PDFTimestampTypeA.exe needs.
            File.Copy(Path.Combine(_host.InstallDir, "SyncTS64.dll"), Path.Combine(_host.InstallDir, "PDFTimestampTypeA.exe"), true);
            // Compared part by part, 1.0.2 loses at its first part (1 < 2), so the copied file
            // fails the check even though it has a version resource.
            Assert.False(new DiagnosticInspector(_host.InstallDir).Inspect().ModuleInstalled);

            // A file with no version resource counts as not installed.
            File.WriteAllText(Path.Combine(_host.InstallDir, "PDFTimestampTypeA.exe"), "no version");
            Assert.False(new DiagnosticInspector(_host.InstallDir).Inspect().ModuleInstalled);
        }

        [Fact]
        public void Diagnosis_ReadsTimestampUsageAndBasicAuthFromTheConfig()
        {
            // The pristine config yields a single-server Velbebex setup whose connection counts as
            // configured and whose basic-auth patch is applied.
            var result = new DiagnosticInspector(_host.InstallDir).Inspect();
            Assert.True(result.UseVelbebexTS);
            Assert.False(result.UseNonVelbebexTS);
            Assert.False(result.UseMultipleTimestampSetting);
            Assert.True(result.ConnectionConfigured);
            Assert.Equal(PatchState.Patched, result.Patches.Single(p => p.Name == PatchIds.VelbebexBasicAuth).State);

            // A second server row, another timestamp service and an unmasked password.
            var xml = File.ReadAllText(_host.ConfigPath);
            // Cuts out the first <row>...</row> element (the 6 is the length of "</row>") so it
            // can be duplicated in place, giving the config two server rows.
            var row = xml.Substring(xml.IndexOf("<row>"), xml.IndexOf("</row>") + 6 - xml.IndexOf("<row>"));
            // Each Replace needs the exact text of the pristine config to have any effect, so
            // these strings must follow any change to the installed config.
            xml = xml.Replace(row, row + row)
                     .Replace("<control id=\"tsa\" type=\"value\">アマノ", "<control id=\"tsa\" type=\"value\">Other TSA")
                     .Replace("scm1／dHNhLXBhc3N3b3Jk", "tsa-password");
            File.WriteAllText(_host.ConfigPath, xml);

            result = new DiagnosticInspector(_host.InstallDir).Inspect();
            Assert.False(result.UseVelbebexTS);
            Assert.True(result.UseNonVelbebexTS);
            Assert.True(result.UseMultipleTimestampSetting);
            // The three edits are applied together, so this test does not show which one clears
            // ConnectionConfigured.
            Assert.False(result.ConnectionConfigured);
            Assert.Equal("Other TSA", result.Patches.Single(p => p.Name == PatchIds.TimeStampServer).Value);
        }
    }
}
