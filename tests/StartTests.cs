/*
 * Checks two start-up behaviours. One is the single-instance guard, which refuses a login while
 * the named pipe is held. The other is the timed update check, which launches the configured
 * updater with no arguments about ten seconds after StartCheck.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Reflection;
using System.Threading.Tasks;
using Log.Common.Log4Net;
using QualaRa.Common.NamePipe;
using QualaRa.View;
using Xunit;

namespace QualaRa.Tests
{
    public class StartTests
    {
        [Fact]
        public void WhileAnotherHoldsTheProgramsPipe_CheckCanLoginRefuses()
        {
            // Holding a one-instance server on the same pipe name makes CheckCanLogin fail; once
            // it is disposed, the check passes again.
            using (new NamedPipeServerStream("QualaRa_" + Assembly.GetEntryAssembly()?.GetName().Name, PipeDirection.In, 1))
            {
                Assert.False(OnlyLoginOne.CheckCanLogin());
            }
            Assert.True(OnlyLoginOne.CheckCanLogin());
        }

        [Fact]
        public async Task StartCheck_StartsTheUpdaterWithNoArgumentAfterTenSeconds()
        {
            var folder = Path.Combine(TestEnvironment.ConfigHome, "updater");
            Directory.CreateDirectory(folder);
            var started = Path.Combine(folder, "started");
            var updater = Path.Combine(folder, "update.sh");
            // The script writes its argument count into the marker file, so the content "0\n"
            // proves it ran with no arguments.
            File.WriteAllText(updater, $"#!/bin/sh\necho $# > '{started}'\n");
            File.SetUnixFileMode(updater, UnixFileMode.UserRead | UnixFileMode.UserWrite | UnixFileMode.UserExecute);
            // Port 0 means no server is started for this test.
            var settings = TestEnvironment.Settings(0);
            settings.UpdateName = updater;

            new CheckUpdateOnTime(settings, new Log4NetLog()).StartCheck();

            // At nine seconds the updater must not have run yet; Until then polls up to 200 times
            // at 50 ms, about ten more seconds.
            await Task.Delay(9000);
            Assert.False(File.Exists(started));
            await TestEnvironment.Until(() => File.Exists(started) && File.ReadAllText(started) == "0\n");
        }
    }
}
