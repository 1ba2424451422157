/*
 * Runs DiagnosticResultReporter.Report against the host install with licences saved for chosen
 * product codes. One test starts a python3 management-server stub that appends each received
 * report to a JSON-lines file, waits for its port, and checks the licence, version and patch
 * states sent. The other test runs with no server and checks the skip result and the patch lines
 * written to the log. Each test deletes the licence XML and win.ini it caused, so licences do not
 * carry over.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using GetKeyDotNet;
using Newtonsoft.Json.Linq;
using TimestampSupport.Diagnostic;
using Xunit;

namespace TimestampSupport.Tests
{
    [Collection("Host")]
    public class ReportTests
    {
        private readonly HostFixture _host;

        public ReportTests(HostFixture host)
        {
            _host = host;
            _host.Reset();
        }

        [Fact]
        public void Report_SendsTheLicenceOfTheNextGroupMember_ToTheManagementServer()
        {
            // The install records product 2430; only 2429, next in its group, holds a licence.
            new LicenseConfig("2429") { CpuID = "CPU-2429", Serial = "SSSS-2429-0000-203001", Codeword = "CW-2429" }.Save();
            // The stub writes one JSON object per line here, and Single below requires exactly one
            // report.
            var reports = Path.Combine(_host.Root, "reports.jsonl");
            var server = Process.Start(new ProcessStartInfo("python3", $"\"{_host.StubsDir}/management-server.py\" \"{reports}\"") { UseShellExecute = false });
            try
            {
                // Report is called only once the server accepts connections, so a slow server
                // start is not mistaken for a send failure.
                WaitForPort(18080);
                Assert.Equal(App.ExitCode.OK, new DiagnosticResultReporter().Report(false));
            }
            finally
            {
                // The server is stopped in finally, whether Report passed or threw, and waited for
                // before its reports file is read.
                server.Kill();
                server.WaitForExit();
                File.Delete(LicenseConfigXml.GetLicenseXmlPath("2429"));
                File.Delete(Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "win.ini"));
            }

            Assert.Contains("Get License skipped 2430. reason: codeword not found", _host.LogText());
            var report = JObject.Parse(File.ReadAllLines(reports).Single());
            Assert.Equal("CPU-2429", (string)report["cpuId"]);
            var module = report["licenseList"].Single();
            Assert.Equal("SSSS-2429-0000-203001", (string)module["serial"]);
            Assert.Equal("CW-2429", (string)module["codeword"]);
            Assert.Equal("6.0.6", (string)module["productVersion"]);
            Assert.Equal(202605, (long)module["kbRevision"]);
            // After Reset no module is installed, so the exe patch is Unpatched while the
            // basic-auth patch from the pristine config is Patched.
            Assert.Equal("Unpatched", (string)module["patches"].Single(p => (string)p["name"] == "PDFTimestampTypeA.exe")["state"]);
            Assert.Equal("Patched", (string)module["patches"].Single(p => (string)p["name"] == "VelbebexBasicAuth")["state"]);
        }

        [Fact]
        public void Report_WithTheServerStopped_SkipsAndLogsThePatches()
        {
            new LicenseConfig("2430") { CpuID = "CPU-2430", Serial = "SSSS-2430-0000-203001", Codeword = "CW-2430" }.Save();
            try
            {
                // Nothing listens on the port in this test, so sending fails and the reporter
                // returns I_ActionSkipped rather than an error code.
                Assert.Equal(App.ExitCode.I_ActionSkipped, new DiagnosticResultReporter().Report(false));
            }
            finally
            {
                File.Delete(LicenseConfigXml.GetLicenseXmlPath("2430"));
                File.Delete(Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "win.ini"));
            }

            var log = _host.LogText();
            Assert.Contains("保守結果の送信に失敗しました。処理をスキップします。", log);
            // Each patch is logged as name, value and state separated by commas, here with an
            // empty value.
            Assert.Contains("  VelbebexBasicAuth, , Patched", log);
        }

        private static void WaitForPort(int port)
        {
            // Tries for about ten seconds (100 attempts, 100 ms apart); if the port never opens it
            // returns anyway, and the Report assertion shows the failure.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A successful connection is closed at once, since only the fact that it
                    // connected matters.
                    using (new TcpClient("127.0.0.1", port)) return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }
    }
}
