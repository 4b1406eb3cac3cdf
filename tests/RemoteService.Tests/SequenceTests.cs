/*
 * Drives the TV-wall sequence controller through the service a client session calls, checking
 * which camera each wall pane shows, which panes a sequence holds and which callbacks reach the
 * session. Every test goes through Walls.Run: it opens a Session, whose channel becomes this
 * thread's operation context, resets walls 1 and 2 and the platform, logs in with alarm panes not
 * allowed, runs the body, and then stops every sequence on both walls unless the test passes its
 * own clean-up. Pane contents are read back through Platform.WallPane as strings such as
 * "real:cam1", or null for an empty pane. Test parallelization is off for the assembly, so these
 * tests run one at a time against the shared process fixture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using AxIVS_OCXPlayer;
using JALLATIX.CU.CommonBusiness.MediaPlayer;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.RemoteService;
using Xunit;

namespace RemoteService.Tests
{
    /// <summary>
    /// Shared setup of the sequence and plan tests (wall 1: windows 1-4; wall 2: window 1 has a decoder).
    /// </summary>
    internal static class Walls
    {
        public static void Login(PlayerWindowService service)
        {
            // Logs in as admin with the password encrypted by Data.LoginXml, and fails the test
            // unless the service returns 0.
            Assert.Equal(0, service.IVS_OCX_Login(Data.LoginXml("admin", "Admin@123")));
        }

        /// <summary>
        /// Stops what runs on the walls, drops the cached panes, and gives a fresh platform (no wall
        /// plays, no temp scenes), logged in, with alarm panes not allowed.
        /// </summary>
        public static void Reset(PlayerWindowService service)
        {
            // The order matters: both walls are stopped first, then the platform is reloaded, then
            // the login is made, so the session is logged in on the reloaded platform and not on
            // the one Reload replaced.
            TvWallController.TvWallChanged(1);
            TvWallController.TvWallChanged(2);
            Platform.Reload();
            Login(service);
            // Alarm panes not allowed is the baseline the pane-gathering test starts from: a pane
            // marked as an alarm is then skipped by a newly started sequence.
            service.SetAlarmParam(Alarm(false));
        }

        /// <summary>
        /// Runs a test with a new session on reset walls, then stops what runs on the walls (or
        /// cleans up as the test says).
        /// </summary>
        public static void Run(Action<Session, PlayerWindowService> test, Action<PlayerWindowService> cleanUp = null)
        {
            // The session is made before Reset because Reset calls into its service, and Use has
            // to set the session's operation context on this thread first.
            using (var session = new Session())
            {
                var service = session.Use();
                Reset(service);
                // The clean-up sits in finally, so a failed assertion still stops the walls'
                // sequences before the next test runs.
                try
                {
                    test(session, service);
                }
                finally
                {
                    (cleanUp ?? (s => StopAll()))(service);
                }
            }
        }

        /// <summary>
        /// The default clean-up of Run; it stops the sequences on walls 1 and 2, the only walls the
        /// tests use.
        /// </summary>
        public static void StopAll()
        {
            TvWallController.StopAllSequenceByTvWall(1, true);
            TvWallController.StopAllSequenceByTvWall(2, true);
        }

        public static string Alarm(bool canPlayAlarmPane)
        {
            // Builds the smallest local alarm config, holding only CanPlayAlarmPane; for example,
            // Alarm(true) gives
            // "<AlarmLocalConfig><CanPlayAlarmPane>true</CanPlayAlarmPane></AlarmLocalConfig>".
            return "<AlarmLocalConfig><CanPlayAlarmPane>" + (canPlayAlarmPane ? "true" : "false") + "</CanPlayAlarmPane></AlarmLocalConfig>";
        }

        public static string Pane(uint wnd, uint wall = 1)
        {
            // The wall defaults to 1, so Pane(3) reads window 3 of wall 1 and Pane(1, 2) reads
            // window 1 of wall 2.
            return Platform.WallPane(wall, wnd);
        }

        /// <summary>
        /// Polls every 20 ms and returns false only once the elapsed time is past timeoutMs; the
        /// condition is checked at least once even with a timeout of 0.
        /// </summary>
        public static bool Until(Func<bool> condition, int timeoutMs)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > timeoutMs)
                {
                    return false;
                }
                Thread.Sleep(20);
            }
            return true;
        }

        public static void Clear(Session session)
        {
            string ignored;
            // Dequeues until the queue is empty, so a later WaitFor sees only callbacks queued
            // after this call.
            while (session.Callbacks.TryDequeue(out ignored))
            {
            }
        }
    }

    /// <summary>
    /// Joins the "process" collection, so every test here uses the one helper process the
    /// ProcessFixture starts.
    /// </summary>
    [Collection("process")]
    public class SequenceTests
    {
        [Fact]
        public void ManualSequenceRunsOnTheWallAndIsRestoredFromTheTempScene()
        {
            Walls.Run((session, service) =>
            {
                // The handle event is registered before the start so that this session's channel
                // receives the sequence callbacks waited for below.
                service.RegOnTvWallHandleEvent();
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 1, 1));
                // seq1 started at window 1 fills two panes, cam1 and cam2 in windows 1 and 2, and
                // leaves window 3 empty.
                Assert.Equal(new[] { "real:cam1", "real:cam2", null }, new[] { Walls.Pane(1), Walls.Pane(2), Walls.Pane(3) });
                Assert.NotNull(session.WaitFor(2000, "TvWallSequenceHandle", "<SequenceId>seq1</SequenceId>", "<ActionType>BaseRsp</ActionType>", "<RetCode>0</RetCode>"));

                // RunNext moves each held pane on by one step: window 1 goes from cam1 to cam3 and
                // window 2 from cam2 to cam1.
                service.RunNext(1, "seq1", 1);
                Assert.Equal(new[] { "real:cam3", "real:cam1" }, new[] { Walls.Pane(1), Walls.Pane(2) });
                // IsSequenceCell returns 0 for a pane the sequence holds and 1 for one it does
                // not: window 2 is held, window 3 is not.
                Assert.Equal(0, service.IsSequenceCell(1, 2));
                Assert.Equal(1, service.IsSequenceCell(1, 3));

                var controller = TvWallController.GetSelectController(1, "seq1", 1);
                // Pause and Resume are checked only through the controller's run timer, which
                // stops and starts again.
                service.Pause(1, "seq1", 1);
                Assert.False(controller.IsRunTimerRunning);
                service.Resume(1, "seq1", 1);
                Assert.True(controller.IsRunTimerRunning);

                // SwitchCell moves the held pane from window 2 to window 3: cam1 now plays in
                // window 3, and window 2 is emptied and released.
                service.SwitchCell(1, 2, 3);
                Assert.Equal(new[] { "real:cam3", null, "real:cam1" }, new[] { Walls.Pane(1), Walls.Pane(2), Walls.Pane(3) });
                Assert.Equal(1, service.IsSequenceCell(1, 2));
                Assert.Equal(0, service.IsSequenceCell(1, 3));

                // TvWallChanged stops it without taking it out of the temp scene; the restored
                // run takes panes 1 and 2 and the scene's pane 3 with it.
                service.TvWallChanged(1);
                Assert.False(service.IsSequenceRunning("seq1"));
                Assert.Equal(new string[] { null, null }, new[] { Walls.Pane(1), Walls.Pane(3) });
                service.RestoreSequences();
                Assert.True(service.IsSequenceRunning("seq1"));
                // The restored run starts from its first step, cam1 and cam2, not from where it
                // stopped (cam3 in window 1).
                Assert.Equal(new[] { "real:cam1", "real:cam2", null }, new[] { Walls.Pane(1), Walls.Pane(2), Walls.Pane(3) });

                // Unlike TvWallChanged, this stop takes seq1 out of what RestoreSequences brings
                // back, so the restore below leaves it stopped and window 2 empty.
                service.StopManualSequence(1, "seq1", true, 1);
                Assert.False(service.IsSequenceRunning("seq1"));
                Assert.Equal(new string[] { null, null }, new[] { Walls.Pane(1), Walls.Pane(2) });
                service.RestoreSequences();
                Assert.False(service.IsSequenceRunning("seq1"));
                Assert.Null(Walls.Pane(2));

                // An unknown sequence id returns 1, and the reply callback carries RetCode 1 as
                // well.
                Assert.Equal(1, service.StartManualSequence(1, "nosuchsequence", 1, 1));
                Assert.NotNull(session.WaitFor(2000, "<SequenceId>nosuchsequence</SequenceId>", "<ActionType>BaseRsp</ActionType>", "<RetCode>1</RetCode>"));
            });
        }

        [Fact]
        public void PaneGatheringWrapsPastTheLastWindowAndSkipsAlarmPanesUnlessAllowed()
        {
            // The clean-up given here also turns alarm panes off again, since the body turns them
            // on.
            Walls.Run((session, service) =>
            {
                // Pane 1 shows an alarm, as the wall's temp scene says.
                Assert.Equal(0, service.IVS_OCX_SetTVWallTempScenario("<TVWallTempScenario><TVWallID>1</TVWallID><SceneItemList><SceneItem><CellID>1</CellID>"
                    + "<ChildPanelName>cam5</ChildPanelName><IsAlarm>true</IsAlarm></SceneItem></SceneItemList></TVWallTempScenario>"));
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 4, 1));
                // Starting at window 4 on a four-window wall wraps: window 4 gets cam1, gathering
                // goes on past the last window, skips the alarm pane 1 and gives window 2 cam2;
                // window 1 stays empty and is not held.
                Assert.Equal(new[] { null, "real:cam2", null, "real:cam1" }, new[] { Walls.Pane(1), Walls.Pane(2), Walls.Pane(3), Walls.Pane(4) });
                Assert.Equal(1, service.IsSequenceCell(1, 1));

                service.SetAlarmParam(Walls.Alarm(true));
                // With alarm panes allowed, the same start takes window 1 for cam2, so window 1 is
                // now held and window 2 is not.
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 4, 1));
                Assert.Equal("real:cam2", Walls.Pane(1));
                Assert.Equal(0, service.IsSequenceCell(1, 1));
                Assert.Equal(1, service.IsSequenceCell(1, 2));

                // Pane 1 shows an alarm, as UpdateTVWallCells set it on the wall's panes.
                Walls.Reset(service);
                // GetCurCellList is private, so wall 1's panes are fetched by reflection, with the
                // arguments 1 and false.
                var panes = (List<TvWallPlayerCell>)typeof(TvWallController).GetMethod("GetCurCellList", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { 1, false });
                // Window 1 is now marked as an alarm on the pane objects themselves rather than
                // through the temp scene, and the start below must skip it the same way.
                TvWallController.UpdateTVWallCells(panes, new List<TVWallSceneItemEntity> { new TVWallSceneItemEntity { CellID = 1, ChildPanelName = "cam5", IsAlarm = true } });
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 4, 1));
                Assert.Equal(new[] { null, "real:cam2" }, new[] { Walls.Pane(1), Walls.Pane(2) });
                Assert.Equal(1, service.IsSequenceCell(1, 1));
            }, service => { service.SetAlarmParam(Walls.Alarm(false)); Walls.StopAll(); });
        }

        [Fact]
        public void APaneTakenByANewSequenceStopsTheSequenceThatHadIt()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                // seq2 starts at window 4 and holds it.
                Assert.Equal(0, service.StartManualSequence(1, "seq2", 4, 1));
                Assert.True(service.IsSequenceRunning("seq2"));

                // seq1 gathers pane 4 after pane 3.
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 3, 1));
                // Losing window 4 to seq1 stops seq2 as a whole, not just on that pane.
                Assert.False(service.IsSequenceRunning("seq2"));
                Assert.True(service.IsSequenceRunning("seq1"));
                Assert.Equal(new[] { "real:cam1", "real:cam2" }, new[] { Walls.Pane(3), Walls.Pane(4) });

                // seq2 on the selected panes 1 and 3.
                Assert.Equal(0, service.StartSequenceAtPanes(1, "seq2", new[] { 1, 3 }, 1));
                // Only the listed windows are used: window 1 gets cam4 and window 3 cam1, window 2
                // between them is left empty, and taking window 3 from seq1 stops seq1 and
                // releases its window 4.
                Assert.False(service.IsSequenceRunning("seq1"));
                Assert.Equal(new[] { "real:cam4", null, "real:cam1" }, new[] { Walls.Pane(1), Walls.Pane(2), Walls.Pane(3) });
                Assert.Equal(new[] { 0, 1, 0, 1 }, new[] { service.IsSequenceCell(1, 1), service.IsSequenceCell(1, 2), service.IsSequenceCell(1, 3), service.IsSequenceCell(1, 4) });
                // The sequence that lost its pane is reported to the session with a StopSequence
                // callback.
                Assert.NotNull(session.WaitFor(2000, "<SequenceId>seq1</SequenceId>", "<ActionType>StopSequence</ActionType>"));
            });
        }

        [Fact]
        public void APaneKeepsItsSequenceWhenAnotherWallsPanesAreBuilt()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                Assert.Equal(0, service.StartManualSequence(1, "seq2", 4, 1));
                // seq2 now runs on window 4 of wall 1 and on window 1 of wall 2 at the same time.
                Assert.Equal(0, service.StartManualSequence(2, "seq2", 1, 1));

                // seq1 gathers pane 4 of wall 1, which seq2 must give up.
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 3, 1));
                // With a null sequence id the controller is looked up by pane; wall 1's window 4
                // must belong to seq1 even though seq2 still holds a pane on wall 2.
                Assert.Equal("seq1", TvWallController.GetSelectController(1, null, 4).Sequence.SequenceID);
            });
        }

        [Fact]
        public void DwellTimerAdvancesAndWrapsAndAFailedGroupMovesOnAtOnce()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                Assert.Equal(0, service.StartManualSequence(1, "seq2", 1, 1));
                var watch = Stopwatch.StartNew();
                // seq2 alternates cam4 and cam1 in window 1: it shows cam4 at once, moves to cam1
                // and wraps back to cam4.
                Assert.Equal("real:cam4", Walls.Pane(1));
                Assert.True(Walls.Until(() => Walls.Pane(1) == "real:cam1", 8000));
                // The first change has to come between 4 and 8 seconds after the start, which is
                // how the test checks the dwell timer.
                Assert.InRange(watch.ElapsedMilliseconds, 4000, 8000);
                Assert.True(Walls.Until(() => Walls.Pane(1) == "real:cam4", 8000));

                var controller = TvWallController.GetSelectController(1, "seq2", 1);
                service.Pause(1, "seq2", 1);
                // After Pause, StartSequenceTimer with its last argument true moves the pane on at
                // once, from cam4 to cam1, and starts the stopped timer again.
                service.StartSequenceTimer(1, "seq2", 1, true);
                Assert.Equal("real:cam1", Walls.Pane(1));
                Assert.True(controller.IsRunTimerRunning);

                // RunPre steps back and wraps at the start: cam1 goes to cam4, then cam4 goes back
                // to cam1.
                service.RunPre(1, "seq2", 1);
                Assert.Equal("real:cam4", Walls.Pane(1));
                service.RunPre(1, "seq2", 1);
                Assert.Equal("real:cam1", Walls.Pane(1));
            });
        }

        [Fact]
        public void SequenceLeavesAndRetakesTheWallReportsItsCamerasAndStopsByPane()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 1, 1));
                var controller = TvWallController.GetSelectController(1, "seq1", 1);

                // The ReportStatus callback lists each held pane with its current camera, here
                // cell 1 with cam1 and cell 2 with cam2.
                service.ReportSequenceStatusByTvWallId(1);
                Assert.NotNull(session.WaitFor(2000, "<ActionType>ReportStatus</ActionType>",
                    "<SequenceCellEntity><CellID>1</CellID><CameraCode>cam1</CameraCode></SequenceCellEntity><SequenceCellEntity><CellID>2</CellID><CameraCode>cam2</CameraCode></SequenceCellEntity>"));

                // StopSequenceWall takes seq1 off the wall without ending it: both panes are
                // emptied and released and the timer stops, but IsSequenceRunning stays true.
                service.StopSequenceWall(1, "seq1", 1);
                Assert.Equal(new string[] { null, null }, new[] { Walls.Pane(1), Walls.Pane(2) });
                Assert.True(service.IsSequenceRunning("seq1"));
                Assert.Equal(0, service.IsSequenceCell(1, 2));
                Assert.False(controller.IsRunTimerRunning);

                // Given window 2, the sequence comes back on windows 1 and 2 with cam1 and cam2,
                // and its timer runs again.
                service.StartSequenceWall(1, "seq1", 2);
                Assert.Equal(new[] { "real:cam1", "real:cam2" }, new[] { Walls.Pane(1), Walls.Pane(2) });
                Assert.True(controller.IsRunTimerRunning);

                // Stopped by its second pane, keeping the video on the wall.
                service.StopSelectSequenceByPanelId(1, 2, false);
                Assert.False(service.IsSequenceRunning("seq1"));
                // The stop releases every pane, including window 1, even though false leaves the
                // video playing.
                Assert.Equal(1, service.IsSequenceCell(1, 1));
                Assert.Equal(new[] { "real:cam1", "real:cam2" }, new[] { Walls.Pane(1), Walls.Pane(2) });
            });
        }

        [Fact]
        public void TvWallChangedStopsItsWallOnlyAndShutdownStopsAllKeepingThemForRestore()
        {
            Walls.Run((session, service) =>
            {
                service.RegOnTvWallHandleEvent();
                Assert.Equal(0, service.StartManualSequence(1, "seq1", 1, 1));
                Assert.Equal(0, service.StartManualSequence(2, "seq2", 1, 1));
                Assert.Equal("real:cam4", Walls.Pane(1, 2));

                // Only wall 1's sequence stops; seq2 keeps playing cam4 on wall 2.
                service.TvWallChanged(1);
                Assert.False(service.IsSequenceRunning("seq1"));
                Assert.Equal(new string[] { null, null }, new[] { Walls.Pane(1), Walls.Pane(2) });
                Assert.True(service.IsSequenceRunning("seq2"));
                Assert.Equal("real:cam4", Walls.Pane(1, 2));

                // Shutdown stops seq2 too, yet RestoreSequences below brings back both sequences
                // at their first steps.
                service.Shutdown();
                Assert.False(service.IsSequenceRunning("seq2"));
                Assert.Null(Walls.Pane(1, 2));

                service.RestoreSequences();
                Assert.True(service.IsSequenceRunning("seq1"));
                Assert.True(service.IsSequenceRunning("seq2"));
                Assert.Equal(new[] { "real:cam1", "real:cam2", "real:cam4" }, new[] { Walls.Pane(1), Walls.Pane(2), Walls.Pane(1, 2) });
            });
        }
    }
}
