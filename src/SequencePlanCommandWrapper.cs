/*
 * Drives TV-wall sequence plans from a worker thread: every five seconds it stops plan-started
 * sequences whose plan no longer applies, then starts due plans that have no running controller.
 * The plan list is loaded, and controllers are read or started, on the UI thread through
 * HiddenApplicationContext.UISynchronizationContext. A HiddenApplicationContext built with a
 * process name must therefore exist before Run or UpdatePlanList is called. The static list is
 * replaced whole under planObj, and the start pass scans a copy of it. Pause flags on plans are
 * cleared when a plan stops applying or the date changes, and StopChildThread ends the loop
 * through a shared flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALLATIX.CU.Common.Utils;
using JALLATIX.CU.CommonBusiness.Plan;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.LiveVideo.Business;
using JALLATIX.EIVS.CoreService;
using JALLATIX.CU.Entity;
using System.Threading;

namespace JALLATIX.CU.RemoteService
{
    public class SequencePlanCommandWrapper
    {
        public static EventHandler OnTvWallSequenceHandle;

        //计划列表更新
        static List<CameraSwitchPlanEntity> sequencePlanList = null;

        /// <summary>
        /// Guards replacement of sequencePlanList by UpdatePlanList and its reads by the scan
        /// loop.
        /// </summary>
        static object planObj = new object();

        public static TimeInfo RunningTimeInfo { get; set; }

        /// <summary>
        /// Starts at DateTime.MinValue, so the first start pass always sees a new day and clears
        /// every pause flag.
        /// </summary>
        public static DateTime RunningDay { get; set; }


        public static string PlanningSequence { get; set; }

        private static CameraSwitchPlanEntity SequencePlan { get; set; }

        public SequencePlanCommandWrapper()
        {
            SequencePlan = null;
        }

        /// <summary>
        /// The shared controller list of TvWallController; this class reads it only inside
        /// UI-thread Send calls.
        /// </summary>
        public static List<TvWallSequencePlayController> SequencePlayControllers { get { return TvWallController.SequencePlayControllers; } }

        //更新计划列表

        public static void UpdatePlanList()
        {
            // Send blocks until the UI thread has run the delegate; called on the UI thread
            // itself, it runs inline. A null UISynchronizationContext throws here before anything
            // is loaded.
            HiddenApplicationContext.UISynchronizationContext.Send((k) =>
            {
                try
                {
                    LogService.DebugFormatted("TvWall SequencePlanCommandWrapper UpdatePlanList");
                    lock (planObj)
                    {
                        // If the load throws, the previous list stays. If it returns null, Count
                        // throws and is logged, and both passes then return early because the list
                        // is null.
                        sequencePlanList = SequencePlanBusiness.GetSequencePlanListTvWall();
                        LogService.DebugFormatted("TvWall UpdatePlanList CurrentCount: {0}", sequencePlanList.Count);
                    }
                }
                catch (Exception ex)
                {
                    LogService.Error(ex);
                }
                LogService.DebugFormatted("Leave SequencePlanCommandWrapper UpdatePlanList");
            }, null);
        }

        /// <summary>
        /// 停止计划切换定时器
        /// </summary>
        private static void tvWallStopTimer_Elapsed()
        {
            // One timestamp for the whole pass, so every IsToStarted check agrees on the same
            // instant.
            var dt = DateTime.Now;
            TimeInfo startTime = null;
            if (sequencePlanList == null) return;

            HiddenApplicationContext.UISynchronizationContext.Send((k) =>
            {
                try
                {
                    var runningPlayers = SequencePlayControllers.Where(p => p.IsRunning).ToList();
                    foreach (var sequencePlayController in runningPlayers)
                    {
                        // Only controllers started by a plan are stopped here; a sequence started
                        // by hand keeps running.
                        if (!sequencePlayController.IsPlanController)
                        {
                            continue;
                        }
                        CameraSwitchPlanEntity switchplan = null;
                        lock (planObj)
                        {
                            // A controller keeps running while some enabled plan for its sequence
                            // and its wall (the plan's TVWallID converted to int) reports
                            // IsToStarted at dt.
                            switchplan = sequencePlanList.FirstOrDefault(
                                p => p.CameraSwitchID.Equals(sequencePlayController.Sequence.SequenceID)
                                    && p.IsToStarted(dt, out startTime)
                                    && p.SequencePlanEn.IsEnable
                                    && ConvertHelper.ToInt(p.TVWallID) == sequencePlayController.TvWallID);
                        }

                        if (switchplan == null)
                        {
                            LogService.Debug("Begin to stop sequence Plan");
                            // Cleared before stopping, so later passes skip this controller at the
                            // IsPlanController check.
                            sequencePlayController.IsPlanController = false;
                            sequencePlayController.StopPlanSequece(true);
                        }
                    }

                    //清除已经暂停的轮巡计划的标记
                    foreach (var plan in sequencePlanList)
                    {
                        // A pause lasts only while its plan applies: once IsToStarted is false or
                        // the plan is disabled, the flag is cleared, and the start pass may start
                        // the plan the next time it applies.
                        if (!plan.IsToStarted(dt, out startTime) || !plan.SequencePlanEn.IsEnable)
                        {
                            plan.IsTmpPuased = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogService.Debug("tvWallStopTimer_Elapsed BeginInvoke: " + ex.ToString());
                }
            }, null);
        }

        private static void tvWallTimer_Elapsed()
        {
            DateTime dt = DateTime.Now;
            TimeInfo startTime = null;

            if (sequencePlanList == null) return;

            try
            {
                // Example: a scan at 00:00:03 after one at 23:59:58 sees a new date and clears
                // every pause, even for plans still in effect.
                if (dt.Date != RunningDay)
                {
                    RunningDay = dt.Date;
                    foreach (var plan in sequencePlanList)
                    {
                        plan.IsTmpPuased = false;
                    }
                }

                List<CameraSwitchPlanEntity> planList;
                lock (planObj)
                {
                    // The copy lets a reload replace sequencePlanList while this loop runs; the
                    // pass keeps working on the plans it started with.
                    planList = sequencePlanList.ToList();
                }

                foreach (CameraSwitchPlanEntity switchPlanEntity in planList)
                {
                    if (switchPlanEntity.SequencePlanEn == null) continue;

                    // A plan is started only when it has no pause flag, is enabled and reports
                    // IsToStarted for dt.
                    if (switchPlanEntity.IsTmpPuased || !switchPlanEntity.SequencePlanEn.IsEnable || !switchPlanEntity.IsToStarted(dt, out startTime))
                    {
                        if (switchPlanEntity.IsTmpPuased)
                        {
                            LogService.DebugFormatted("{0} is tmp paused", switchPlanEntity.CameraSwitchID);
                        }
                        continue;
                    }

                    try
                    {
                        TvWallSequencePlayController sequenceController = null;

                        // Controllers are read and started on the UI thread. Send runs with
                        // planObj released, since a reload on the UI thread takes it.
                        HiddenApplicationContext.UISynchronizationContext.Send((k) =>
                        {
                            var runningPlayers = SequencePlayControllers.Where(p => p.IsRunning).ToList();
                            if (runningPlayers != null)
                            {
                                // Any running controller on the same sequence and wall counts,
                                // including one not started by a plan, so a hand-started sequence
                                // keeps the plan from starting.
                                sequenceController = runningPlayers.FirstOrDefault(p => p.Sequence.SequenceID.Equals(switchPlanEntity.CameraSwitchID) && p.TvWallID.ToString().Equals(switchPlanEntity.TVWallID));
                            }
                            if (sequenceController == null)
                            {
                                TvWallController.PlayPlanSequence(switchPlanEntity);
                            }
                            else
                            {
                                LogService.DebugFormatted("{0},{1} already Running", switchPlanEntity.CameraSwitchID, switchPlanEntity.TVWallID);
                                LogService.Debug("tvWallTimer_Elapsed already Running " + switchPlanEntity.CameraSwitchID.ToString() + switchPlanEntity.TVWallID.ToString());
                            }
                        }, null);
                    }
                    catch (Exception ex)
                    {
                        // Exceptions thrown inside Send come back to this thread, so one failing
                        // plan is logged here and the loop moves on to the next.
                        LogService.Error("tvWallTimer_Elapsed CheckAndInvoke: " + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                LogService.Error("tvWallTimer_Elapsed" + ex.ToString());
            }
        }

        private static bool isprocessrunning = true;

        #region 关闭子线程
        public static void StopChildThread()
        {
            // The worker sees this at its next check, which can be up to five seconds later while
            // it sleeps, or after the initial wait of up to 15 seconds.
            isprocessrunning = false;
        }
        #endregion


        #region 线程执行方法，每5秒扫描一下list，如果轮巡计划正好符合条件，则执行。

        /// <summary>
        /// 线程执行方法，每5秒扫描一下list，如果轮巡计划正好符合条件，则执行。
        /// </summary>
        public static void Run()
        {
            LogService.DebugFormatted("Enter Sequence PlanCommandWrapper Run");
            // Loads the list synchronously before the worker exists, so the first scan has plans
            // unless the load failed.
            UpdatePlanList();
            ThreadStart childref = new ThreadStart(() =>
            {
                // Opens or creates an auto-reset event that every process using this name shares,
                // and waits up to 15 seconds for it to be set before the first scan; if nothing
                // sets it, scanning begins when the wait times out.
                EventWaitHandle syncevent = new EventWaitHandle(false, EventResetMode.AutoReset, TvWallSubProcessName.TvWall.ToString());
                syncevent.WaitOne(1000 * 15, false);
                syncevent.Close();
                // The stop pass runs before the start pass, so pause flags it clears and
                // controllers it stops are settled before due plans are started in the same round.
                while (isprocessrunning)
                {
                    try
                    {
                        if (isprocessrunning)
                        {
                            tvWallStopTimer_Elapsed();
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(ex);
                    }
                    try
                    {
                        if (isprocessrunning)
                        {
                            tvWallTimer_Elapsed();
                        }
                        else
                        {
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(ex);
                    }
                    // The period is five seconds plus the time both passes take.
                    Thread.Sleep(5000);
                }
            });
            // A new Thread is a foreground thread by default, so it keeps the process alive until
            // StopChildThread ends the loop.
            Thread childThread = new Thread(childref);
            childThread.Start();
            LogService.DebugFormatted("Leave Sequence PlanCommandWrapper Run");
        }
        #endregion
    }
}
