/*
 * Checks how the service process starts: with the TV-wall name inside the test process through the
 * fixture, and with any other name as a separate mono process. Both are checked through the shared
 * log file, reading only lines written after a known point.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class StartTests
    {
        [Fact]
        public void TvWallStartOpensTheHostRunsTheHiddenLoopAndStartsThePlanThread()
        {
            bool messageLoop = false;
            int uiThread = 0;
            ProcessFixture.OnUiThread(() =>
            {
                // The action runs on the fixture's UI thread, which must be running a message loop
                // and must not be the test's thread.
                messageLoop = Application.MessageLoop;
                uiThread = Thread.CurrentThread.ManagedThreadId;
            });
            Assert.True(messageLoop);
            Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, uiThread);

            // The start's lines, written by this process on its UI thread.
            DateTime started = Process.GetCurrentProcess().StartTime.AddSeconds(-1);
            // Log lines carry the writing thread's id in brackets; for example, thread 7 gives the
            // marker "[7] ".
            string marker = "[" + uiThread + "] ";
            // The first 23 characters are the "yyyy-MM-dd HH:mm:ss.fff" timestamp; keeping only
            // lines from one second before this process started leaves out earlier runs in the
            // same log.
            var lines = Data.LogSince(0).Split('\n').Where(line => line.Length > 23 && line.Contains(marker)
                && DateTime.ParseExact(line.Substring(0, 23), "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) >= started).ToList();
            Assert.Contains(lines, line => line.Contains("HiddenApplicationContext ===>>>>4"));
            Assert.Contains(lines, line => line.Contains("RemoteService host open on net.pipe://localhost/TVWall/Process"));
            Assert.Contains(lines, line => line.Contains("Enter Sequence PlanCommandWrapper Run"));
            Assert.Contains(lines, line => line.Contains("Leave Sequence PlanCommandWrapper Run"));
        }

        [Fact]
        public void AnotherNameStartsAProcessThatServesThePlainServiceUntilKilled()
        {
            // The process id makes the name unique, so the pipe and the log lines belong to this
            // child only.
            string name = "Player" + Process.GetCurrentProcess().Id;
            long from = Data.LogLength;
            var child = Process.Start(new ProcessStartInfo("mono", "RemoteService.exe " + name)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            try
            {
                // Output and error are read asynchronously and thrown away, so the child never
                // blocks on a full pipe.
                child.OutputDataReceived += (s, e) => { };
                child.ErrorDataReceived += (s, e) => { };
                child.BeginOutputReadLine();
                child.BeginErrorReadLine();
                // Waits up to 30 seconds for the host to open on a pipe path built from the
                // child's name.
                Assert.True(Walls.Until(() => Data.LogSince(from).Contains("RemoteService host open on net.pipe://localhost/" + name + "/Process"), 30000));
                Thread.Sleep(1000);
                Assert.False(child.HasExited);
                string log = Data.LogSince(from);
                Assert.Contains("RemoteService start: " + name, log);
                // Unlike the TV-wall start, this name writes no plan-thread line.
                Assert.DoesNotContain("Enter Sequence PlanCommandWrapper Run", log);
            }
            finally
            {
                if (!child.HasExited)
                {
                    child.Kill();
                }
                // Asserted in finally, so a child that will not exit after Kill fails the test.
                Assert.True(child.WaitForExit(10000));
            }
        }
    }
}
