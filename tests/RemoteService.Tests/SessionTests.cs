/*
 * Tests how long a session and its process live: the watch that ends the process once its caller's
 * process is gone, keep-alive counting that disposes a quiet session, shared control events routed
 * to the session set as callback context, and closing a long-connection session. Helper processes
 * (mono running Caller.exe, or sleep) start from the test's base directory, and any still running
 * are killed in finally. Private state of PlayerWindowService is reached by reflection, both to
 * call its keep-alive timer handler directly and to read its counters and flags.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using JALLATIX.CU.OCX;
using JALLATIX.CU.RemoteService;
using Xunit;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class SessionTests
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// UseShellExecute must be false for stream redirection; with redirect true the test drives
        /// the caller through stdin and reads its replies on stdout.
        /// </summary>
        private static Process Start(string file, string args, bool redirect = false)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = redirect, RedirectStandardOutput = redirect,
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
        }

        [Fact]
        public void SetPidEndsTheProcessOnceTheCallersProcessIsGone()
        {
            using (var caller = Start("mono", "Caller.exe PidWatch", true))
            using (var host = Start("sleep", "30"))
            {
                try
                {
                    caller.StandardInput.WriteLine("SetPid " + host.Id);
                    caller.StandardInput.Flush();
                    // Reads lines until one starts with "SetPid"; end of stream gives null, which
                    // is treated as that line, so the loop ends if the caller closes its output.
                    while (!(caller.StandardOutput.ReadLine() ?? "SetPid").StartsWith("SetPid"))
                    {
                    }
                    // Once the watched process is killed, the caller must exit by itself within 10
                    // seconds.
                    host.Kill();
                    host.WaitForExit();
                    Assert.True(caller.WaitForExit(10000), "the process outlived its caller");
                }
                finally
                {
                    if (!caller.HasExited)
                    {
                        caller.Kill();
                    }
                }
            }
        }

        [Fact]
        public void CloseKeepAliveProcessStopsWatchingTheCaller()
        {
            using (var host = Start("sleep", "30"))
            {
                BackGroundWorker.HostProcessPid = host.Id;
                // After CloseKeepAliveProcess, killing the watched process must not end this
                // process's message loop.
                BackGroundWorker.CloseKeepAliveProcess();
                host.Kill();
                host.WaitForExit();
                Thread.Sleep(3000); // three of the watch's one-second looks
                // The probe runs on a background thread, so a dead message loop makes Join time
                // out after 5 seconds instead of hanging the test run.
                var probe = new Thread(() => ProcessFixture.OnUiThread(() => { })) { IsBackground = true };
                probe.Start();
                Assert.True(probe.Join(5000), "the message loop ended");
            }
        }

        [Fact]
        public void KeepAliveResetsTheTimeoutAndFiveTicksOfSilenceDisposeTheSession()
        {
            using (var session = new Session(false))
            {
                var service = session.Service;
                // Calls the private timer handler directly, with both arguments null, so each tick
                // runs at once without waiting on the timer.
                Action tick = () => typeof(PlayerWindowService).GetMethod("keeplivetimer_Elapsed", Private).Invoke(service, new object[2]);
                // Moves the last-modify time 201 seconds into the past, so the next tick counts a
                // missed keep-alive.
                Action goQuiet = () => typeof(PlayerWindowService).GetField("dtlastmodifytime", Private).SetValue(service, DateTime.Now.AddSeconds(-201));
                goQuiet();
                tick();
                tick();
                Assert.Equal(2, Data.GetField(service, "notrecievekeeplivecount"));
                // KeepAlive refreshes the session, so the next tick finds no silence and resets
                // the count from 2 to 0.
                Assert.True(session.Use().KeepAlive());
                tick();
                Assert.Equal(0, Data.GetField(service, "notrecievekeeplivecount"));
                goQuiet();
                // Four silent ticks leave the session alive; the fifth disposes it.
                for (int i = 0; i < 4; i++)
                {
                    tick();
                }
                Assert.False((bool)Data.GetField(service, "disposed"));
                tick();
                Assert.True((bool)Data.GetField(service, "disposed"));
            }
        }

        [Fact]
        public void SharedControlEventsReachTheCallbackContextSessionUntilItCloses()
        {
            using (var admin = new Session(false))
            using (var listener = new Session(false))
            {
                Assert.Equal(0, admin.Service.IVS_OCX_Login(Data.LoginXml("admin", "Admin@123")));
                Assert.Equal(0, admin.Service.IVS_OCX_Init());
                // SetCallbackcontext makes the listener the session that receives shared events,
                // so the admin's RefreshDomain arrives there as event 10003 with domain d1.
                Assert.Equal("true", listener.Use().SetCallbackcontext());
                admin.Use().RefreshDomain();
                Assert.NotNull(listener.WaitFor(2000, "OcxPlayer_IVS_OCX_Event: 10003", "<DomainCode>d1</DomainCode>"));
                // Closing the listener has to clear the SDK's callback context.
                listener.Dispose();
                Assert.False(IVSSdk.IsCallBackContextExist);
            }
        }

        [Fact]
        public void LongConnectionSessionTakesTheHandOverBranchAndStillCloses()
        {
            using (var session = new Session(false).LoginWithWindow())
            {
                Assert.True(session.Service.LongConnection());
                long log = Data.LogLength;
                try
                {
                    // Close takes the long-connection branch, which logs "islongconn is true", and
                    // the window still gets disposed.
                    session.Service.Close();
                }
                finally
                {
                    // The flag is reset in finally, so the Close that Dispose makes later takes
                    // the normal branch.
                    typeof(PlayerWindowService).GetField("islongconn", Private).SetValue(session.Service, false);
                }
                Assert.Contains("islongconn is true", Data.LogSince(log));
                Assert.True(Parts.Window(session).IsDisposed);
            }
        }
    }
}
