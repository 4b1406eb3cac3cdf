/*
 * Checks, through a Session's Service, how status flags, refresh requests and settings behave as
 * seen by a caller. The live and replay status tests need no login. The refresh test logs in with
 * a window, then waits for the matching control-event text with session.WaitFor. The settings test
 * reads Platform.LogLevel, the growing log from Data, and the static ServiceBase.AlarmLocalConfig
 * to see each change take effect.
 */
using System;
using AxIVS_OCXPlayer;
using JALLATIX.CU.CommonService;
using Xunit;

namespace RemoteService.Tests
{
    /// <summary>
    /// xUnit does not run tests that share the "process" collection in parallel with each other, so
    /// the log level and static alarm config these tests change are not raced.
    /// </summary>
    [Collection("process")]
    public class StatusAndSettingsTests
    {
        [Fact]
        public void CellPlaysWhileItsVideoOrItsWallStatusIsSet()
        {
            using (var session = new Session())
            {
                var s = session.Service;
                s.SetLiveStatus("st1", true, true);
                Assert.True(s.GetLiveStatus("st1"));
                // Traced: (true,true) gives live, and after (true,false) then (false,true) it
                // stays live, so either flag alone keeps the cell live; only (false,false) clears
                // it.
                s.SetLiveStatus("st1", true, false);
                s.SetLiveStatus("st1", false, true);
                Assert.True(s.GetLiveStatus("st1"));
                s.SetLiveStatus("st1", false, false);
                Assert.False(s.GetLiveStatus("st1"));
                s.SetReplayStatus("st1", true, false);
                // Replay is reported on st1 while live stays cleared, so the two statuses are
                // tracked apart.
                Assert.True(s.GetReplayStatus("st1") && !s.GetLiveStatus("st1"));
            }
        }

        [Fact]
        public void RefreshResultsReachTheCallerAsControlEvents()
        {
            using (var session = new Session().LoginWithWindow())
            {
                Assert.Equal(0, session.Service.IVS_OCX_Init());
                // With 2500 items the test expects three batches, 1–1000, 1001–2000 and 2001–2500;
                // Math.Min clamps the last ToIndex from 3000 to 2500.
                session.Service.RefreshDeviceTree(1, 2500);
                foreach (var from in new[] { 1, 1001, 2001 })
                {
                    // The trailing "<" pins the end of the ToIndex value, so 1000 cannot also
                    // match a longer number such as 10000.
                    Assert.NotNull(session.WaitFor(3000, ": 10002 ", "<FromIndex>" + from + "</FromIndex><ToIndex>" + Math.Min(from + 999, 2500) + "<"));
                }
                session.Service.RefreshDomain();
                Assert.NotNull(session.WaitFor(2000, "OcxPlayer_IVS_OCX_Event: 10003", "<DomainCode>d2</DomainCode>"));
                session.Service.RefreshExDomain("<Query/>");
                Assert.NotNull(session.WaitFor(2000, "OcxPlayer_IVS_OCX_Event: 10004", "<DomainCode>ex1</DomainCode>"));
            }
        }

        /// <summary>
        /// Sends a KeepAlive after the change and reports whether its debug line "KeepAlive...."
        /// appeared in the log written since then.
        /// </summary>
        private static bool DebugLogged(Session session, Action change)
        {
            change();
            // Taken after change() so lines logged by the change itself are not searched.
            long log = Data.LogLength;
            session.Service.KeepAlive();
            return Data.LogSince(log).Contains("KeepAlive....");
        }

        [Fact]
        public void SettingsTakeEffectAndLogLevelInfoDropsDebugLinesUntilAllOrTheSettingsFile()
        {
            using (var session = new Session())
            {
                var s = session.Service;
                try
                {
                    Assert.False(DebugLogged(session, () => s.SetLogLevel("INFO")));
                    // INFO is stored as level 6 and ALL as 7.
                    Assert.Equal(6u, Platform.LogLevel);
                    Assert.True(DebugLogged(session, () => s.SetLogLevel("ALL")));
                    Assert.Equal(7u, Platform.LogLevel);
                    Assert.False(DebugLogged(session, () => s.SetLogLevel("ERROR")));
                    // The settings file says ALL.
                    Assert.True(DebugLogged(session, s.RefreshLocalConfig));
                }
                finally
                {
                    // Runs even when an assert fails, so later tests still see debug lines.
                    s.SetLogLevel("ALL");
                }
                Assert.Equal(0, s.IVS_OCX_Login(Data.LoginXml("admin", "Admin@123")));
                s.SetAlarmParam("<AlarmLocalConfig><CanPlayAlarmPane>true</CanPlayAlarmPane></AlarmLocalConfig>");
                // The parsed flag lands in static state, so each SetAlarmParam call overwrites the
                // previous value.
                Assert.True(ServiceBase.AlarmLocalConfig.CanPlayAlarmPane);
                s.SetAlarmParam("<AlarmLocalConfig><CanPlayAlarmPane>false</CanPlayAlarmPane></AlarmLocalConfig>");
                Assert.False(ServiceBase.AlarmLocalConfig.CanPlayAlarmPane);
                Assert.Equal(0, s.IVS_OCX_SetProgressionTransmit(true, "d1"));
                // Domain "d1" is accepted, while the unknown "zz" is refused with
                // IVS_PARA_INVALID.
                Assert.Equal(AxIVS_OCXPlayer.AxIVS_OCXPlayer.IVS_PARA_INVALID, s.IVS_OCX_SetProgressionTransmit(true, "zz"));
            }
        }
    }
}
