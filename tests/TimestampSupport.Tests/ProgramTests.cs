/*
 * Checks that Program.Main in embedded mode refuses to run while the global TimestampSupport.Core
 * mutex is held elsewhere, returning E_Mutex and writing the expected message to the log.
 */
using System.Threading;
using Xunit;

namespace TimestampSupport.Tests
{
    [Collection("Host")]
    public class ProgramTests
    {
        private readonly HostFixture _host;

        public ProgramTests(HostFixture host)
        {
            _host = host;
        }

        [Fact]
        public void Embedded_WhileAnotherThreadHoldsTheToolMutex_RefusesToStart()
        {
            using (var held = new ManualResetEventSlim())
            using (var release = new ManualResetEventSlim())
            {
                // The mutex is taken on another thread because a Mutex is owned per thread, and a
                // second acquire from the owning thread would succeed.
                var holder = new Thread(() =>
                {
                    using (var mutex = new Mutex(false, @"Global\TimestampSupport.Core"))
                    {
                        mutex.WaitOne();
                        held.Set();
                        release.Wait();
                        mutex.ReleaseMutex();
                    }
                });
                holder.Start();
                // Main starts only after the holder owns the mutex, and release is signalled only
                // after Main returns, so the mutex stays held for all of Main.
                held.Wait();

                int exitCode = Program.Main(new[] { "-embedded", "-logdir", _host.LogDir });

                release.Set();
                holder.Join();
                Assert.Equal(App.ExitCode.E_Mutex, exitCode);
                Assert.Contains("ツールの多重起動はできません。", _host.LogText());
            }
        }
    }
}
