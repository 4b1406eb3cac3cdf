/*
 * Helpers use reflection to reach a session's player window and its control, whose settings
 * Platform.Setting reads. The tests check several things: creating a window logs in with the
 * stored login, the service answers on the UI thread, and CloseWindow disposes both the window and
 * the service. They also check that SetOcxVisible toggles both bars, that a display scale set
 * through one session is applied at another's next Show, and that layout and window calls change
 * only the session's own control.
 */
using System.Windows.Forms;
using AxIVS_OCXPlayer;
using JALLATIX.CU.OCX;
using Xunit;
using Ocx = AxIVS_OCXPlayer.AxIVS_OCXPlayer;

namespace RemoteService.Tests
{
    internal static class Parts
    {
        /// <summary>
        /// Reads the service's private _winVideoPlayer field.
        /// </summary>
        public static frmOCX Window(Session session) => (frmOCX)Data.GetField(session.Service, "_winVideoPlayer");

        public static Ocx Control(Session session) => Window(session).OcxPlayer;

        public static string SmuParam(string key = null) => "<RealplayParam><SmuPass>" + Data.Encrypt("smu@pass1", key) + "</SmuPass></RealplayParam>";

        /// <summary>
        /// A one-hour span in the yyyyMMddHHmmss form that Platform.Span parses.
        /// </summary>
        public const string Span = "<StartTime>20260301000000</StartTime><EndTime>20260301010000</EndTime>";

        public const string Playback = "<PlaybackParam>" + Span + "</PlaybackParam>";
    }

    [Collection("process")]
    public class PlayerWindowTests
    {
        private readonly ProcessFixture fixture;

        public PlayerWindowTests(ProcessFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void CreateWindowLogsInWithTheStoredLoginAndTheWindowServesTheCaller()
        {
            using (var session = new Session())
            {
                var s = session.Service;
                // Logging out first makes sure the login checked below comes from CreateWindow.
                s.IVS_OCX_Logout();
                Assert.True(s.SetLoginUserInfo(Data.LoginXml("admin", "Admin@123")));
                // The process logs in once; an earlier window may have done it.
                typeof(BackGroundWorker).GetProperty("IsLoginSuccess").SetValue(null, false);
                s.CreateWindow();
                Assert.Equal("admin", Platform.LoggedInUser);

                var window = Parts.Window(session);
                s.SetWindowMax();
                // Read before Show: Mono asks X for a shown child window's state, and X has none.
                var state = FormWindowState.Normal;
                // The form state is read on the UI thread that owns the form.
                ProcessFixture.OnUiThread(() => state = window.WindowState);
                Assert.Equal(FormWindowState.Maximized, state);
                // Show must answer nonzero, even with a fractional left coordinate.
                Assert.NotEqual(0, s.Show(10.9, 20, 640, 480));
                // Calls to the service run on the UI thread that the fixture records.
                Assert.Equal(fixture.UiThreadId, s.GetCurrentThreadId());
                Assert.Equal(0, s.IVS_OCX_SetWndLayout(4));
                Assert.Equal(0u, s.IVS_OCX_SetActiveWnd(3));
                // Making window 3 active raises event 10057 naming that window.
                Assert.NotNull(session.WaitFor(2000, "OcxPlayer_IVS_OCX_Event: 10057", "<WndID>3</WndID>"));

                s.CloseWindow();
                Assert.True(window.IsDisposed);
                // disposed is a private field of the service.
                Assert.True((bool)Data.GetField(s, "disposed"));
            }
        }

        [Fact]
        public void SetOcxVisibleFalseHidesTheBarsAndTrueRestoresThem()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var control = Parts.Control(session);
                session.Service.IVS_OCX_ShowTitlebar(true);
                session.Service.IVS_OCX_ShowToolbar(true);
                foreach (var visible in new[] { false, true })
                {
                    session.Service.SetOcxVisible(visible);
                    // The empty UI-thread call lets the work SetOcxVisible queued finish before
                    // the settings are read.
                    ProcessFixture.OnUiThread(() => { });
                    Assert.Equal(visible ? "1" : "0", Platform.Setting(control, "ShowTitleBar"));
                    Assert.Equal(visible ? "1" : "0", Platform.Setting(control, "ShowToolBar"));
                }
            }
        }

        [Fact]
        public void DisplayScaleIsKeptForTheNextShowOfAnyWindow()
        {
            using (var first = new Session().LoginWithWindow())
            using (var second = new Session().LoginWithWindow())
            {
                Assert.Equal(0, first.Use().IVS_OCX_SetDisplayScale(2));
                // The scale set through the first session is not on the second control until that
                // control's next Show.
                Assert.Null(Platform.Setting(Parts.Control(second), "DisplayScale"));
                Assert.NotEqual(0, second.Use().Show(0, 0, 320, 240));
                Assert.Equal("2", Platform.Setting(Parts.Control(second), "DisplayScale"));
                // Resets the scale to 0 so that later windows do not pick up scale 2.
                first.Service.IVS_OCX_SetDisplayScale(0);
            }
        }

        [Fact]
        public void PlayerSettingsGoToTheSessionsOwnControl()
        {
            using (var other = new Session().LoginWithWindow())
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                // 65 is out of range; after layout 4, window 5 is invalid as well.
                Assert.Equal(Ocx.IVS_PARA_INVALID, s.IVS_OCX_SetWndLayout(65));
                Assert.Equal(0, s.IVS_OCX_SetWndLayout(4));
                Assert.Equal((uint)Ocx.IVS_WND_INVALID, s.IVS_OCX_SetActiveWnd(5));
                Assert.Equal(0, s.IVS_OCX_SetWndType(2, 1));
                Assert.Equal(1, s.IVS_OCX_GetWndType(2));
                s.IVS_OCX_SetLanguage("en");
                Assert.Equal("en", Platform.Setting(Parts.Control(session), "Language"));
                // The other session's control keeps layout 1.
                Assert.Equal("1", Platform.Setting(Parts.Control(other), "Layout"));
            }
        }
    }
}
