/*
 * Plays back the same camera span in six windows, one for each playback kind, and drives pause,
 * seek, frame step, resume and speed on window 1. A second test makes calls without a window and
 * checks the CU result codes they answer; one of these calls throws an IVSException.
 * Parts.Playback and Parts.Span hold the one-hour span used by the playback calls.
 */
using System.IO;
using System.Linq;
using AxIVS_OCXPlayer;
using JALLATIX.CU.Entity;
using JALLATIX.EIVS.CoreService.Exceptions;
using Xunit;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class PlaybackTests
    {
        [Fact]
        public void PlaybackOfEachKindIsControlledInItsWindow()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                string file = Path.GetTempFileName(), p = Parts.Playback;
                // Layout 9 makes windows 1 to 6 available.
                Assert.Equal(0, s.IVS_OCX_SetWndLayout(9));
                // new int[6] is six zeros, so each start must answer 0; the local playback uses an
                // empty temp file.
                Assert.Equal(new int[6], new[] { s.IVS_OCX_StartPlatformPlayBack("cam1", p, 1), s.IVS_OCX_StartPUPlayBack("cam1", p, 2), s.IVS_OCX_StartBackupPlayBack("d1", "nvr1", "cam1", p, 3), s.IVS_OCX_StartDisasterRecoveryPlayBack("cam2", p, 4), s.IVS_OCX_StartLocalPlayBack(5, file, ""), s.IVS_OCX_StartSyncPlay("<SyncPlayInfo><WndID>6</WndID><CameraCode>cam1</CameraCode>" + Parts.Span + "</SyncPlayInfo>") });
                // The Kind setting of each window shows which start reached which window.
                Assert.Equal("platform pu backup disaster local sync", string.Join(" ", Enumerable.Range(1, 6).Select(w => Platform.Setting(Parts.Control(session), "Kind", (uint)w))));
                Assert.Equal(0, s.IVS_OCX_PlayBackPause(1));
                // The playback is paused, so Pos stays where it is put: the seek sets it 60 s
                // after the span's start, the forward step adds a frame and the backward step
                // takes it away, which leaves 60 s.
                Assert.Equal(new int[3], new[] { s.IVS_OCX_SetPlayBackTime(1, 60), s.IVS_OCX_PlaybackFrameStepForward(1), s.IVS_OCX_PlaybackFrameStepBackward(1) });
                Assert.Contains("<CurrentTime>20260301000100</CurrentTime>", s.IVS_OCX_GetPlayBackTime(1));
                // Resume is accepted only because the playback is paused; W.Pause answers 7 when
                // asked to resume a running playback.
                Assert.Equal(0, s.IVS_OCX_PlayBackResume(1));
                Assert.Equal(0, s.IVS_OCX_SetPlayBackSpeed(1, 4));
                Assert.Contains("<MagnifyState>0</MagnifyState>", s.IVS_OCX_GetMagnifyState(1));
                // The platform data has one cam1 record that overlaps the span.
                Assert.Contains("<Total>1</Total>", s.IVS_OCX_QueryRecordList("<Query><CameraCode>cam1</CameraCode>" + Parts.Span + "</Query>"));
                Assert.Equal(new int[2], new[] { s.IVS_OCX_FullScreenDisplay(), s.IVS_OCX_NormalScreenDisplay() });
                Assert.Equal(new int[6], new[] { s.IVS_OCX_StopPlatformPlayBack(1), s.IVS_OCX_StopPUPlayBack(2), s.IVS_OCX_StopBackupPlayBack(3), s.IVS_OCX_StopDisasterRecoveryPlayBack(4), s.IVS_OCX_StopLocalPlayBack(5), s.IVS_OCX_StopSyncPlay() });
                File.Delete(file);
            }
        }

        [Fact]
        public void PlaybackCallsWithoutAWindowAnswerTheirCuResultCodes()
        {
            using (var session = new Session(false))
            {
                var s = session.Service;
                // Without a window, the answers are CU result codes, compared as text with the
                // CuResultCode values.
                Assert.Equal(CuResultCode.StartPlatReplayFaild, s.IVS_OCX_StartPlatformPlayBack("cam1", Parts.Playback, 1).ToString());
                Assert.Equal(CuResultCode.OcxException, s.IVS_OCX_GetVolume(1).ToString());
                // Reading the playback time throws instead, and the code is carried in ErrorCode.
                Assert.Equal(CuResultCode.GetReplayTimeFaild, Assert.Throws<IVSException>(() => s.IVS_OCX_GetPlayBackTime(1)).ErrorCode);
            }
        }
    }
}
