/*
 * Provides the shared environment for every test class in the "Host" collection, and xUnit builds
 * one HostFixture for that collection. The constructor redirects registry, config and Windows
 * folders into a unique temporary root, runs the pscanserv-host stub script to install a host
 * there, and starts logging. Tests call Reset to return the install to its first config,
 * SetInstallValue to edit the install's registry key, and LogText to read the logs; Dispose
 * deletes the whole root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using TimestampSupport.PscanServ;
using Xunit;

namespace TimestampSupport.Tests
{
    /// <summary>
    /// Binds the name used by [Collection("Host")] to one shared HostFixture, so those classes
    /// share one install and xUnit does not run them in parallel.
    /// </summary>
    [CollectionDefinition("Host")]
    public class HostCollection : ICollectionFixture<HostFixture>
    {
    }

    /// <summary>
    /// Lays out the host stand-in (stubs/pscanserv-host) once, with the registry, the user's
    /// certificate stores and the Windows profile in a temporary folder, and sets up the log.
    /// </summary>
    public sealed class HostFixture : IDisposable
    {
        /// <summary>
        /// A new GUID per run keeps separate or leftover runs from sharing a folder.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "TimestampSupport.Tests." + Guid.NewGuid().ToString("N"));
        public readonly string StubsDir;
        public readonly string InstallDir;
        public readonly string LogDir;
        private readonly string _pristineConfig;

        public HostFixture()
        {
            // These are set first in the constructor so that the registry, config and Windows
            // folders resolve under Root before anything below uses them.
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Root, "registry"));
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Root, "config"));
            Environment.SetEnvironmentVariable("WINDIR", Directory.CreateDirectory(Path.Combine(Root, "windows")).FullName);

            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Walks up from the test binaries until a folder containing stubs is found; with no
            // such ancestor, dir turns null and the loop throws.
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs")))
            {
                dir = dir.Parent;
            }
            StubsDir = Path.Combine(dir.FullName, "stubs");
            InstallDir = Path.Combine(Root, "host");
            LogDir = Path.Combine(Root, "log");

            // The exit code is ignored; a failed install shows up as a missing config file on the
            // next line.
            Run("bash", $"\"{StubsDir}/pscanserv-host\" install \"{InstallDir}\"");
            // The config text is kept in memory so Reset can restore it however tests have changed
            // the file.
            _pristineConfig = File.ReadAllText(ConfigPath);
            Logger.Setup(Logger.Level.Info, LogDir);
        }

        public string ConfigPath => Path.Combine(InstallDir, Installation.ConfigXmlRelativePath);

        /// <summary>The install as the stand-in laid it out: its config XML and no modules.</summary>
        public void Reset()
        {
            // Removes module files and anything else earlier tests left in the install folder.
            foreach (var entry in Directory.GetFileSystemEntries(InstallDir))
            {
                if (Directory.Exists(entry)) Directory.Delete(entry, true); else File.Delete(entry);
            }
            File.WriteAllText(ConfigPath, _pristineConfig);
        }

        public static void SetInstallValue(string name, object value)
        {
            // CreateSubKey opens the key or creates it when missing, so the value can be written
            // either way.
            using (var key = Registry.LocalMachine.CreateSubKey(Installation.RegistryKeyPath))
            {
                key.SetValue(name, value);
            }
        }

        /// <summary>Everything the tool has logged so far, in every log file of the run.</summary>
        public string LogText()
        {
            // The logs are decoded as Shift-JIS so that the Japanese messages match the strings
            // the tests look for.
            return string.Join("\n", Directory.GetFiles(LogDir, "*.log")
                .Select(f => File.ReadAllText(f, Encoding.GetEncoding("shift-jis"))));
        }

        public static int Run(string fileName, string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo(fileName, arguments) { UseShellExecute = false }))
            {
                // Waits with no timeout, so a hanging script stalls the fixture.
                p.WaitForExit();
                return p.ExitCode;
            }
        }

        public void Dispose()
        {
            // Registry, profile, logs and install all live under Root, so one recursive delete
            // removes them together.
            Directory.Delete(Root, true);
        }
    }
}
