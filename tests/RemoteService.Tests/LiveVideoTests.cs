/*
 * Plays live video in window 1 of a logged-in session's own control. A start is followed by its
 * result event, and then the media info, stream, snapshot, local record, volume, sound and stop
 * calls are made. The media XML asks for stream type 2, and GetStreamID reports that type back.
 * The second part shows that an offline camera is accepted and then reported as failed, and that
 * Cleanup ends a play, so a later stop answers IVS_NOT_PLAYING.
 */
using AxIVS_OCXPlayer;
using Xunit;
using Ocx = AxIVS_OCXPlayer.AxIVS_OCXPlayer;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class LiveVideoTests
    {
        private const string Media = "<Content><RealplayParam><StreamType>2</StreamType></RealplayParam></Content>";

        [Fact]
        public void LiveVideoPlaysInTheWindowAndItsResultReachesTheCaller()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                Assert.Equal(0, s.IVS_OCX_StartRealPlay(Media, "cam1", 1, 7));
                // Waits up to 2 s for event 10001, which carries result code 0 and the transaction
                // ID 7 given to the start.
                Assert.NotNull(session.WaitFor(2000, "OcxPlayer_IVS_OCX_Event: 10001", "<ResultCode>0</ResultCode>", "<TransID>7</TransID>"));
                Assert.Contains("<CameraCode>cam1</CameraCode>", s.IVS_OCX_GetMediaInfo(1));
                Assert.Contains("<StreamID>2</StreamID>", s.IVS_OCX_GetStreamID(1));
                Assert.Equal(0, s.IVS_OCX_LocalSnapshot(1));
                Assert.Equal(0u, s.IVS_OCX_StartLocalRecord("<RecordParam/>", 1));
                // A second start while recording answers IVS_ALREADY_PLAYING; the constant is cast
                // because this call returns uint.
                Assert.Equal((uint)Ocx.IVS_ALREADY_PLAYING, s.IVS_OCX_StartLocalRecord("<RecordParam/>", 1));
                Assert.Equal(0, s.IVS_OCX_StopLocalRecord(1));
                Assert.Equal(0, s.IVS_OCX_SetVolume(1, 80));
                Assert.Equal(80u, s.IVS_OCX_GetVolume(1));
                Assert.Equal(0u, s.IVS_OCX_PlaySound(1));
                Assert.Equal(0, s.IVS_OCX_StopRealPlay(1));
                // W.Stop clears Kind, so the stopped window reads as null.
                Assert.Null(Platform.Setting(Parts.Control(session), "Kind", 1));

                // An offline camera is accepted, reported as failed, and its window stays free.
                Assert.Equal(0, s.IVS_OCX_StartRealPlay_Async(Media, "cam5", 1, 9));
                // The start call answered 0, and the failure arrives only in the event, with
                // result code 15 and TransID 9.
                Assert.NotNull(session.WaitFor(2000, "10001", "<ResultCode>15</ResultCode>", "<TransID>9</TransID>"));
                Assert.Equal(Ocx.IVS_NOT_PLAYING, s.IVS_OCX_StopRealPlay_Async(1));
                Assert.Equal(0, s.IVS_OCX_StartRealPlay_Async(Media, "cam2", 1, 10));
                // Cleanup ends the play just started on cam2, so the stop that follows finds
                // nothing playing.
                Assert.Equal(0, s.IVS_OCX_Cleanup());
                Assert.Equal(Ocx.IVS_NOT_PLAYING, s.IVS_OCX_StopRealPlay(1));

                Assert.Contains("<OperateCode>4</OperateCode>", s.IVS_OCX_PtzControl("cam1", "nvr1", 4, "2", "0"));
                Assert.Contains("<TalkbackHandle>", s.IVS_OCX_StartVoiceTalkback("<TalkParam/>", "cam1"));
            }
        }
    }
}
