/*
 * Checks certificate installation end to end against real certificate stores, using the shared
 * Host fixture reset before each test. MachineCertificates takes the tool's four certificates out
 * of the LocalMachine Root, Intermediate and Personal stores for the test, then restores what it
 * found. One test runs the program twice, expecting an install and then a skip, and finishes with
 * a diagnosis. The other places a root certificate in the CurrentUser intermediate store and
 * checks that the installer removes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TimestampSupport.Diagnostic;
using TimestampSupport.Operations.Cert;
using Xunit;

namespace TimestampSupport.Tests
{
    /// <summary>
    /// Sharing a collection keeps xUnit from running these tests in parallel with other tests that
    /// use the same fixture, stores and install folder.
    /// </summary>
    [Collection("Host")]
    public class CertificateTests
    {
        private readonly HostFixture _host;

        public CertificateTests(HostFixture host)
        {
            _host = host;
            // xUnit creates a new class instance for each test, so the fixture is reset before
            // every test.
            _host.Reset();
        }

        [Fact]
        public void Embedded_InstallsTheFourCertificates_ThenFindsThemInPlace()
        {
            using (new MachineCertificates())
            {
                // These names appear in the log lines checked below; their order there is not
                // checked.
                var names = new[] { "Root CA 2023", "Root CA 3", "CA 2024", "CA 3" };
                Assert.Equal(App.ExitCode.OK, Program.Main(new[] { "-embedded", "-logdir", _host.LogDir }));
                // Each run of the program copies its log over the last one, so it is read after each.
                var log = _host.LogText();
                Assert.All(names, name => Assert.Contains($"Example Timestamp {name}をインストールしました。", log));

                // On the second run all four certificates are already present, so the program
                // reports a skipped action instead of OK.
                Assert.Equal(App.ExitCode.I_ActionSkipped, Program.Main(new[] { "-embedded", "-logdir", _host.LogDir }));
                log = _host.LogText();
                Assert.All(names, name => Assert.Contains($"Example Timestamp {name}はインストール済です。", log));

                var result = new DiagnosticInspector(_host.InstallDir).Inspect();
                Assert.True(result.CertInstalled);
                Assert.False(result.CertInstalledWrongPosition);
            }
        }

        [Fact]
        public void Install_RemovesARootFromTheIntermediateStore()
        {
            using (new MachineCertificates())
            {
                // A root certificate in the CurrentUser intermediate store is the case the
                // diagnosis reports as CertInstalledWrongPosition.
                var root = new X509Certificate2(Properties.Resources.SCRoot3ca);
                using (var store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadWrite);
                    store.Add(root);
                }
                Assert.True(new DiagnosticInspector(_host.InstallDir).Inspect().CertInstalledWrongPosition);

                Assert.Equal(App.ExitCode.OK, new CertificateInstaller().Run(false));

                using (var store = new X509Store(StoreName.CertificateAuthority, StoreLocation.CurrentUser))
                {
                    store.Open(OpenFlags.ReadOnly);
                    Assert.DoesNotContain(store.Certificates.Cast<X509Certificate2>(), c => c.Thumbprint == root.Thumbprint);
                }
                var result = new DiagnosticInspector(_host.InstallDir).Inspect();
                Assert.True(result.CertInstalled);
                Assert.False(result.CertInstalledWrongPosition);
            }
        }

        /// <summary>
        /// Takes the tool's four certificates out of the machine's stores, and on Dispose puts
        /// those stores back as they were found.
        /// </summary>
        private sealed class MachineCertificates : IDisposable
        {
            private static readonly StoreName[] StoreNames = { StoreName.Root, StoreName.CertificateAuthority, StoreName.My };
            /// <summary>
            /// Matching by thumbprints computed from the embedded certificate bytes does not depend
            /// on subject or friendly names.
            /// </summary>
            private readonly string[] _thumbprints = new[]
                {
                    Properties.Resources.docrsarootca2023, Properties.Resources.SCRoot3ca,
                    Properties.Resources.aatltsrsaca2024, Properties.Resources.ca3der,
                }
                .Select(bytes => new X509Certificate2(bytes).Thumbprint)
                .ToArray();
            private readonly List<KeyValuePair<StoreName, X509Certificate2>> _found = new List<KeyValuePair<StoreName, X509Certificate2>>();

            public MachineCertificates()
            {
                foreach (var storeName in StoreNames)
                {
                    // Each removed certificate is stored with its store name, so Dispose can
                    // return it to the store it came from.
                    _found.AddRange(RemoveOurs(storeName).Select(c => new KeyValuePair<StoreName, X509Certificate2>(storeName, c)));
                }
            }

            private IEnumerable<X509Certificate2> RemoveOurs(StoreName storeName)
            {
                using (var store = new X509Store(storeName, StoreLocation.LocalMachine))
                {
                    store.Open(OpenFlags.ReadWrite);
                    // ToList fixes the matches before removal begins, and the returned list stays
                    // usable after the store is closed.
                    var ours = store.Certificates.Cast<X509Certificate2>().Where(c => _thumbprints.Contains(c.Thumbprint)).ToList();
                    ours.ForEach(store.Remove);
                    return ours;
                }
            }

            public void Dispose()
            {
                foreach (var storeName in StoreNames)
                {
                    // Whatever the test installed is removed first, then the originals are added
                    // back, so each store ends with the same set of the four certificates that it
                    // had at the start.
                    RemoveOurs(storeName);
                    using (var store = new X509Store(storeName, StoreLocation.LocalMachine))
                    {
                        store.Open(OpenFlags.ReadWrite);
                        _found.Where(f => f.Key == storeName).ToList().ForEach(f => store.Add(f.Value));
                    }
                }
            }
        }
    }
}
