/*
 * Tests the camera switch plans: the time-span rule of CameraSwitchPlanEntity.IsToStarted, and the
 * SequencePlanCommandWrapper passes that start due plans and stop plans whose span has ended.
 * Those passes are private static timer handlers. The tests call them through reflection so that
 * each test decides when a pass runs. Plans are written into the platform's CameraSwitchPlanList,
 * and the service is told to reload them, as the client does. Each test gives Walls.Run its body
 * and LeaveNoPlans.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using AxIVS_OCXPlayer;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.RemoteService;
using Xunit;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class PlanTests
    {
        /// <summary>
        /// Starts two hours from the time the class is loaded and ends one hour after that, so a
        /// plan with this span is not due during the run, even when the span wraps past midnight.
        /// </summary>
        private static readonly string NotDueStart = DateTime.Now.AddHours(2).ToString("HH:mm:ss");

        private static readonly string NotDueEnd = DateTime.Now.AddHours(3).ToString("HH:mm:ss");

        /// <summary>
        /// Builds an enabled plan for one wall with one span; the default covers the whole day, so
        /// the plan is due at almost any time.
        /// </summary>
        private static XElement Plan(string sequenceId, int wall, string start = "00:00:00", string end = "23:59:59")
        {
            return new XElement("CameraSwitchPlan", new XElement("CameraSwitchID", sequenceId), new XElement("TVWallID", wall),
                new XElement("SequencePlanEn", new XElement("IsEnable", "true"),
                    new XElement("TimeList", new XElement("TimeInfo", new XElement("StartTime", start), new XElement("EndTime", end)))));
        }

        /// <summary>
        /// Replaces the platform's plans and lets the process reload them as the client does.
        /// </summary>
        private static void SetPlans(PlayerWindowService service, params XElement[] plans)
        {
            // Edits the loaded platform data in place; Platform.Data is read live, so every caller
            // sees the new list.
            var list = Platform.Data.Root.Element("CameraSwitchPlanList");
            list.RemoveNodes();
            list.Add(plans);
            service.SequencePlanChanged();
        }

        /// <summary>
        /// Leaves the platform without plans, the process with none loaded and nothing running.
        /// </summary>
        private static void LeaveNoPlans(PlayerWindowService service)
        {
            // Reload clears the logged-in user along with the wall state, so Walls.Login must run
            // before the empty plan list is loaded and all sequences are stopped.
            Platform.Reload();
            Walls.Login(service);
            SetPlans(service);
            Walls.StopAll();
        }

        private static List<CameraSwitchPlanEntity> LoadedPlans
        {
            // The wrapper's private static list of the plans the process has loaded.
            get { return (List<CameraSwitchPlanEntity>)Data.GetField(typeof(SequencePlanCommandWrapper), "sequencePlanList"); }
        }

        private static void StartPass()
        {
            Pass("tvWallTimer_Elapsed");
        }

        private static void StopPass()
        {
            Pass("tvWallStopTimer_Elapsed");
        }

        private static void Pass(string name)
        {
            // Invokes the parameterless handler directly on the calling thread, so the pass has
            // finished when the call returns.
            typeof(SequencePlanCommandWrapper).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
        }

        [Fact]
        public void IsToStartedHoldsFromTheStartToTheEndOfASpanIncludedAndOverMidnight()
        {
            // A day span and a night span whose end comes before its start, so it crosses
            // midnight.
            var day = new TimeInfo { StartTime = "08:00:00", EndTime = "17:00:00" };
            var night = new TimeInfo { StartTime = "22:00:00", EndTime = "02:00:00" };
            var plan = new CameraSwitchPlanEntity { SequencePlanEn = new SequencePlanEntity { IsEnable = true, TimeList = new List<TimeInfo> { day, night } } };
            Func<string, TimeInfo> at = time =>
            {
                TimeInfo span;
                // Both ends count. 17:00:00 falls in the day span and 17:00:01 does not. 00:00:00
                // falls in the night span because it is on or before 02:00:00.
                bool started = plan.IsToStarted(DateTime.Parse("2026-03-10 " + time), out span);
                // The out span must be set exactly when the answer is true.
                Assert.Equal(started, span != null);
                return span;
            };
            Assert.Null(at("07:59:59"));
            Assert.Same(day, at("08:00:00"));
            Assert.Same(day, at("12:30:00"));
            Assert.Same(day, at("17:00:00"));
            Assert.Null(at("17:00:01"));
            Assert.Null(at("21:59:59"));
            Assert.Same(night, at("22:00:00"));
            Assert.Same(night, at("23:59:59"));
            Assert.Same(night, at("00:00:00"));
            Assert.Same(night, at("02:00:00"));
            Assert.Null(at("02:00:01"));
        }

        [Fact]
        public void ScanThreadStartsTheDuePlanOnItsWall()
        {
            Walls.Run((session, service) =>
            {
                // Plan seq2 is due on wall 1, where the assertion below expects cam4 on pane 1.
                SetPlans(service, Plan("seq2", 1));
                // Lets the scan thread start scanning without its 15 s wait.
                using (var scan = new EventWaitHandle(false, EventResetMode.AutoReset, "TvWall"))
                {
                    // Opening an event by the name TvWall gives the one the scan thread waits on;
                    // it resets itself, so one Set releases one wait.
                    scan.Set();
                }
                Assert.True(Walls.Until(() => service.IsSequenceRunning("seq2") && (Walls.Pane(1) ?? "").EndsWith(":cam4"), 15000));
            }, LeaveNoPlans);
        }

        [Fact]
        public void ScannerStartsADuePlanOnceAndStopsItWhenItsSpanHasEnded()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                SetPlans(service, Plan("seq2", 1));
                StartPass();
                // The second pass finds seq2 already running, and the single BaseRsp callback
                // below shows it was not started twice.
                StartPass();
                Assert.True(service.IsSequenceRunning("seq2"));
                Assert.Equal("real:cam4", Walls.Pane(1));
                Assert.Single(session.Callbacks, c => c.Contains("<SequenceId>seq2</SequenceId>") && c.Contains("<ActionType>BaseRsp</ActionType>"));

                // With the span hours ahead, the running plan is outside its span, so the stop
                // pass ends it, frees the pane and drops its temp scenario.
                SetPlans(service, Plan("seq2", 1, NotDueStart, NotDueEnd));
                StopPass();
                Assert.False(service.IsSequenceRunning("seq2"));
                Assert.Null(Walls.Pane(1));
                Assert.DoesNotContain("seq2", service.IVS_OCX_GetTVWallTempScenario(1));
            }, LeaveNoPlans);
        }

        [Fact]
        public void APlanSequenceStoppedByHandIsNotRestartedWithinItsSpan()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                SetPlans(service, Plan("seq2", 1));
                StartPass();
                Assert.True(service.IsSequenceRunning("seq2"));

                // A stop by hand pauses the plan for the rest of its span, so neither pass
                // restarts it.
                service.StopManualSequence(1, "seq2", true, 1);
                StopPass();
                StartPass();
                Assert.False(service.IsSequenceRunning("seq2"));
                Assert.Null(Walls.Pane(1));

                // Once the span is over the pause ends, and the plan starts when it is due again.
                var plan = LoadedPlans.Single();
                // Changing the loaded plan itself, rather than the platform data, changes what the
                // next pass sees without a reload.
                plan.SequencePlanEn.TimeList[0] = new TimeInfo { StartTime = NotDueStart, EndTime = NotDueEnd };
                StopPass();
                // The stop pass clears IsTmpPuased once the span no longer holds.
                Assert.False(plan.IsTmpPuased);
                plan.SequencePlanEn.TimeList[0] = new TimeInfo { StartTime = "00:00:00", EndTime = "23:59:59" };
                StartPass();
                Assert.True(service.IsSequenceRunning("seq2"));
            }, LeaveNoPlans);
        }

        [Fact]
        public void APlanListReloadQueuedOnTheUiThreadBeforeTheScanStartsADuePlanDoesNotHang()
        {
            Walls.Run((session, service) =>
            {
                SetPlans(service, Plan("seq2", 1));
                using (var uiFree = new ManualResetEvent(false))
                {
                    // Holds the UI thread until uiFree is set, so the reload started next has to
                    // wait behind it.
                    HiddenApplicationContext.UISynchronizationContext.Post(k => uiFree.WaitOne(), null);
                    var reload = new Thread(service.SequencePlanChanged);
                    var scan = new Thread(StartPass);
                    reload.Start();
                    // The sleeps set the order: the reload reaches the UI thread first, then the
                    // scan starts the due plan, and only then is the UI thread released.
                    Thread.Sleep(500);
                    scan.Start();
                    Thread.Sleep(500);
                    uiFree.Set();
                    // Up to 10 s for each thread; if the two block each other, a join fails.
                    bool done = reload.Join(10000) && scan.Join(10000);
                    if (!done)
                    {
                        scan.Interrupt(); // ends the scan's wait, so the UI thread is free for the tests that follow
                    }
                    Assert.True(done, "the reload and the scan hang");
                    Assert.True(service.IsSequenceRunning("seq2"));
                }
            }, LeaveNoPlans);
        }

        [Fact]
        public void APlanOnAWallThePlatformNoLongerHasIsDeleted()
        {
            Walls.Run((session, service) =>
            {
                // Removes wall 2 from the platform, so plan seq1 points to a wall that no longer
                // exists.
                Platform.Data.Root.Element("TVWallList").Elements("TVWall").Single(w => (string)w.Element("ID") == "2").Remove();
                SetPlans(service, Plan("seq1", 2), Plan("seq2", 1, NotDueStart, NotDueEnd));
                // Deleted means that only the not-due seq2 on wall 1 remains, both in the platform
                // list and in the loaded list.
                Func<bool> deleted = () => Platform.Data.Root.Element("CameraSwitchPlanList").Elements().Count() == 1
                    && LoadedPlans.Count == 1 && LoadedPlans[0].TVWallID == "1";
                // The first pass may only find that its cached wall list is out of date.
                StartPass();
                StartPass();
                // Walls.Until retries the check for up to 3 s.
                Assert.True(Walls.Until(deleted, 3000));
                Assert.False(service.IsSequenceRunning("seq1"));
            }, LeaveNoPlans);
        }
    }
}
