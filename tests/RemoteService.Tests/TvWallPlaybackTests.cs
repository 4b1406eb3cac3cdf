/*
 * Drives TV-wall operations through logged-in Sessions and checks their effect on both sides:
 * return codes and messages reaching the caller, and the pane state the platform keeps, read back
 * with Platform.WallPane. Covers real play with an encrypted SMU pass, each playback kind with
 * pause and resume, wall layout and temporary-scenario storage, and pane use seen from a second
 * session. Layout edits are undone in finally blocks, so later tests in the shared collection see
 * the default walls.
 */
using System.Linq;
using System.Xml.Linq;
using AxIVS_OCXPlayer;
using Xunit;
using Ocx = AxIVS_OCXPlayer.AxIVS_OCXPlayer;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class TvWallPlaybackTests
    {
        [Fact]
        public void WallRealPlayDecryptsTheSmuPassAndItsMessageReachesTheCaller()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                // Once wall 1 has a window layout it reports alive.
                Assert.Equal(0, s.IVS_OCX_SetTVWallWndLayout(1));
                Assert.True(s.IsTVWallAlive(1));
                // Arguments: wall 1, camera cam2, SMU parameters, pane 1, transaction 8; the
                // awaited message echoes WndID 1 and TransID 8.
                Assert.Equal(0, s.IVS_OCX_StartRealPlayTVWall(1, "cam2", Parts.SmuParam(), 1, 8));
                Assert.NotNull(session.WaitFor(2000, "TVWallEventHandle", "IVS_OCX_MSG_START_REALPLAY_TVWALL", "<WndID>1</WndID>", "<TransID>8</TransID>"));
                Assert.Equal("real:cam2", Platform.WallPane(1, 1));
                // Encrypted with another key: refused before the player is asked.
                Assert.Equal(-1, s.IVS_OCX_StartRealPlayTVWall(1, "cam2", Parts.SmuParam(new string('0', 64)), 2, 9));
                Assert.Null(Platform.WallPane(1, 2));
                Assert.Equal(0, s.IVS_OCX_StopRealPlayTVWall(1, 1));
                // Cell 1 of wall 2 holds windows 1 and 2, returned comma-separated.
                Assert.Equal("1,2", s.IVS_OCX_GetPanelWndID(2, 1));
                Assert.True(s.SetTVWallStop(1));
                // A second stop on the same wall returns false, since it is already stopped.
                Assert.False(s.SetTVWallStop(1));
                Assert.False(s.IsTVWallAlive(1));
            }
        }

        [Fact]
        public void EachWallPlaybackKindStartsAndStopsOnItsPane()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                // Platform playback carries its SMU pass inside the PlaybackParam XML, encrypted
                // with Data.Encrypt.
                string platform = "<PlaybackParam>" + Parts.Span + "<SmuPass>" + Data.Encrypt("smu@pass1") + "</SmuPass></PlaybackParam>";
                // Comparing against new int[5], all zeros, checks in one assert that each of the
                // five starts returned 0: four kinds on panes 1–4 of wall 1 and a TVU real play on
                // pane 1 of wall 2.
                Assert.Equal(new int[5], new[] { s.IVS_OCX_StartRealPlayTVWallPatrol(1, "<CameraList><Camera><CameraCode>cam3</CameraCode></Camera></CameraList>", Parts.SmuParam(), 1, 1), s.IVS_OCX_StartPlatformPlayBackTVWall_Async(1, "cam1", platform, 2, 2), s.IVS_OCX_StartPUPlayBackTVWall(1, "cam2", Parts.Playback, 3), s.IVS_OCX_StartBackupPlayBackTVWall(1, "d1", "nvr1", "cam1", Parts.Playback, 4), s.IVS_OCX_StartTvuRealPlay(2, "cam4", Parts.SmuParam(), 1, 0) });
                // The async platform playback on pane 2 is confirmed by its start message.
                Assert.NotNull(session.WaitFor(2000, "IVS_OCX_MSG_START_PLAYBACK_TVWALL", "<WndID>2</WndID>"));
                Assert.Equal(0, s.IVS_OCX_PlayBackPauseTVWall(1, 3));
                // A paused pane shows ":paused" after its source; the patrol pane shows only its
                // one camera.
                Assert.Equal(new[] { "patrol:cam3", "platform:cam1", "pu:cam2:paused", "backup:cam1", "tvu:cam4" },
                    new[] { Platform.WallPane(1, 1), Platform.WallPane(1, 2), Platform.WallPane(1, 3), Platform.WallPane(1, 4), Platform.WallPane(2, 1) });
                Assert.Equal(0, s.IVS_OCX_PlayBackResumeTVWall(1, 3));
                // Each pane is stopped by its matching stop call, except the patrol pane, which
                // uses StopRealPlayTVWall.
                Assert.Equal(new int[5], new[] { s.IVS_OCX_StopRealPlayTVWall(1, 1), s.IVS_OCX_StopPlatformPlayBackTVWall_Async(1, 2), s.IVS_OCX_StopPUPlayBackTVWall(1, 3), s.IVS_OCX_StopBackuplayBackTVWall(1, 4), s.IVS_OCX_StopTvuRealPlay(2, 1) });
                // Sync play is started per wall, and the XML names the window (1) and the camera.
                Assert.Equal(0, s.IVS_OCX_StartSyncPlayTVWall(1, "<SyncPlayInfo><WndID>1</WndID><CameraCode>cam1</CameraCode>" + Parts.Span + "</SyncPlayInfo>"));
                Assert.Equal("sync:cam1", Platform.WallPane(1, 1));
                Assert.Equal(0, s.IVS_OCX_StopSyncPlayTVWall(1));
            }
        }

        [Fact]
        public void WallLayoutAndTempScenarioAreKeptOnThePlatform()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                // The XElement constructor copies wall 2, so the edits below change only this copy
                // until it is sent.
                var wall = new XElement(Platform.Data.Root.Element("TVWallList").Elements("TVWall").Single(w => (string)w.Element("ID") == "2"));
                string original = wall.ToString();
                try
                {
                    // Cell 1 of the TVU wall loses its split: cell 2 then holds window 2 instead of 3.
                    wall.Descendants("Split").First().Value = "1";
                    Assert.Equal(0, s.IVS_OCX_ModifyTVWallLayout(wall.ToString()));
                    Assert.Equal("2", s.IVS_OCX_GetPanelWndID(2, 2));
                }
                finally
                {
                    // Restores the original layout even if the asserts above fail.
                    Assert.Equal(0, s.IVS_OCX_ModifyTVWallLayout(original));
                }

                string scene = "<TVWallTempScenario><TVWallID>2</TVWallID><BrowseType>BrowseSequence</BrowseType></TVWallTempScenario>";
                Assert.Equal(0, s.IVS_OCX_SetTVWallTempScenario(scene));
                // The stored scenario comes back as the exact XML that was set.
                Assert.Equal(scene, s.IVS_OCX_GetTVWallTempScenario(2));
            }
        }

        [Fact]
        public void PaneIsInUseOnlyThroughAnotherSessionsPlayAndAlarmPanesDoNotCount()
        {
            // Two sessions, where own is disposed first while other stays logged in.
            using (var other = new Session().LoginWithWindow())
            {
                using (var own = new Session().LoginWithWindow())
                {
                    var s = own.Service;
                    Assert.Equal(0, s.IVS_OCX_StartRealPlayTVWall(1, "cam1", Parts.SmuParam(), 3, 1));
                    // A pane is not counted as in use for the session that plays on it, only for
                    // others.
                    Assert.False(s.QueryWndIsUsing(1, 3));
                    Assert.True(other.Service.QueryWndIsUsing(1, 3));
                    Assert.Equal(0, s.IVS_OCX_SetTVWallPaneStatus(1, 4, 1));
                    Assert.False(other.Service.QueryWndIsUsing(1, 4));
                    // Pane status 1 marks an alarm pane, which counts as alarm but not as in use;
                    // status 0 clears it.
                    Assert.True(other.Service.QueryWndIsAlarm(1, 4));
                    Assert.Equal(0, s.IVS_OCX_SetTVWallPaneStatus(1, 4, 0));
                    Assert.False(other.Service.QueryWndIsAlarm(1, 4));
                    Assert.Equal(0, s.IVS_OCX_StopRealPlayTVWall(1, 3));
                    Assert.False(other.Service.QueryWndIsUsing(1, 3));

                    // Left playing when own is disposed: the check after the inner using shows
                    // pane 3 freed for the other session anyway.
                    Assert.Equal(0, s.IVS_OCX_StartRealPlayTVWall(1, "cam1", Parts.SmuParam(), 3, 2));
                }
                Assert.False(other.Service.QueryWndIsUsing(1, 3));
            }
        }
    }
}
