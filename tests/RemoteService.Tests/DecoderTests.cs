/*
 * Drives the decoder calls of a session's service against the shared platform data: a decoder is
 * added, listed, checked, modified, configured and deleted. It then switches a TVU screen and
 * changes the player logo. Passwords reach the service encrypted by Data.Encrypt, so a check
 * passes only with the password most recently stored for the decoder. The delete sits in a finally
 * block, so no decT is left in the platform data for the later tests of the process collection.
 */
using System.IO;
using AxIVS_OCXPlayer;
using JALLATIX.CU.OCX;
using Xunit;
using Ocx = AxIVS_OCXPlayer.AxIVS_OCXPlayer;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class DecoderTests
    {
        private static string Decoder(string name, string password)
        {
            return "<Decoder><Code>decT</Code><Name>" + name + "</Name><IP>10.0.0.9</IP><Port>5061</Port><LoginName>admin</LoginName><LoginPassword>"
                + Data.Encrypt(password) + "</LoginPassword><Vendor>JALLATIX</Vendor><ChannelNum>2</ChannelNum></Decoder>";
        }

        /// <summary>
        /// Checks login name admin with the given password, encrypted the same way, against that
        /// decoder's address, port and vendor.
        /// </summary>
        private static int Validate(Session session, string password)
        {
            return session.Service.IVS_OCX_ValidateDecoder("10.0.0.9", "admin", Data.Encrypt(password), 5061, "JALLATIX");
        }

        [Fact]
        public void DecoderPasswordsAreDecryptedAndTheWallDevicesAreConfigured()
        {
            using (var session = new Session().LoginWithWindow())
            {
                var s = session.Service;
                Assert.Contains("<DecoderID>decT</DecoderID>", s.IVS_OCX_AddDecoder(Decoder("Lobby", "Dec@1")));
                try
                {
                    Assert.Contains("<Code>decT</Code>", s.IVS_OCX_GetDecoderList());
                    Assert.Equal(0, Validate(session, "Dec@1"));
                    Assert.Equal(Ocx.IVS_PASSWORD_ERROR, Validate(session, "Dec@2"));
                    // Once the modify has stored Dec@2, Dec@2 passes the check and Dec@1 no longer
                    // would.
                    Assert.Equal(0, s.IVS_OCX_ModifyDecoder(Decoder("Hall", "Dec@2")));
                    Assert.Contains("<Name>Hall</Name>", s.IVS_OCX_GetDecoderInfo("decT"));
                    Assert.Equal(0, Validate(session, "Dec@2"));
                    Assert.Equal(0, s.IVS_OCX_SetDecoderConfig("<Content><DecoderID>decT</DecoderID><Config><Mode>1</Mode></Config></Content>"));
                    Assert.Contains("<Mode>1</Mode>", s.IVS_OCX_GetDecoderConfig("decT"));
                    // The expected 2 equals the ChannelNum given in Decoder.
                    Assert.Equal(2, s.IVS_OCX_GetTVWallAbility("decT"));
                    Assert.Equal(0, s.IVS_OCX_SetTVWallPortConfig("decT"));
                    Assert.Equal(1, s.IVS_OCX_GetTVWallPortConfig("decT"));
                }
                finally
                {
                    Assert.Equal(0, s.IVS_OCX_DeleteDecoder("decT"));
                }
                Assert.DoesNotContain("decT", s.IVS_OCX_GetDecoderList());

                // The screen set on wall 2 is kept in Platform.Screens, which the next call reads
                // back and Platform.Reload clears.
                Assert.Contains("<ScreenNo>3</ScreenNo>", s.IVS_OCX_TvuSwitchScreen("<Content><TVWallID>2</TVWallID><ScreenNo>3</ScreenNo></Content>"));
                Assert.Contains("<CurrentScreen>3</CurrentScreen>", s.IVS_OCX_TvuGetSwitchScreenNum("<Content><TVWallID>2</TVWallID></Content>"));
                string logo = Path.GetTempFileName();
                Assert.Equal(0, s.IVS_OCX_ChangePlayerLogo(logo, 1));
                // The logo path is stored as the Logo setting of the control that
                // IVSSdk.OcxInstance refers to.
                Assert.Equal(logo, Platform.Setting(IVSSdk.OcxInstance, "Logo"));
                File.Delete(logo);
            }
        }
    }
}
