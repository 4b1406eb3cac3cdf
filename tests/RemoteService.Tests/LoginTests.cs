/*
 * Checks the service's login against the platform users by counting the attempts logged during
 * each call. A wrong password is tried three times, a login that is not XML is refused before any
 * attempt, and a success stops at its first try. The domain test logs admin back in at the end,
 * because the login is shared by the whole process and later tests depend on it.
 */
using System.Text.RegularExpressions;
using AxIVS_OCXPlayer;
using Xunit;
using Ocx = AxIVS_OCXPlayer.AxIVS_OCXPlayer;

namespace RemoteService.Tests
{
    [Collection("process")]
    public class LoginTests
    {
        /// <summary>
        /// Asserts the call's return code, then counts the attempt lines written to the log since
        /// the call began.
        /// </summary>
        private static int Tries(Session session, string loginXml, int expected)
        {
            long log = Data.LogLength;
            Assert.Equal(expected, session.Service.IVS_OCX_Login(loginXml));
            return Regex.Matches(Data.LogSince(log), "IVS_OCX_Login result is").Count;
        }

        [Fact]
        public void LoginTriesThreeTimesAndStopsAtTheFirstSuccess()
        {
            using (var session = new Session(false))
            {
                Assert.Equal(3, Tries(session, Data.LoginXml("admin", "Wrong@1"), Ocx.IVS_PASSWORD_ERROR));
                // The plain text answers -1 with no attempt logged.
                Assert.Equal(0, Tries(session, "admin/Admin@123", -1));
                Assert.Equal(1, Tries(session, Data.LoginXml("admin", "Admin@123"), 0));
                // Domain, user and address are joined by colons; with no domain the name starts
                // with a colon.
                Assert.Equal(":admin:127.0.0.1", session.Service.GetTvWallLoginUserName());
            }
        }

        [Fact]
        public void DomainLoginIsAWindowsUserLoginAndLogoutEndsTheSharedLogin()
        {
            using (var session = new Session(false))
            {
                var s = session.Service;
                try
                {
                    Assert.Equal(0, s.IVS_OCX_Login(Data.LoginXml("operator", "Oper@456", "CORP")));
                    Assert.Equal("operator", Platform.LoggedInUser);
                    Assert.Equal("CORP:operator:127.0.0.1", s.GetTvWallLoginUserName());
                    // Without a password it is user type 1, which needs none.
                    Assert.Equal(0, s.IVS_OCX_Login(Data.LoginXml("operator", "", "CORP")));
                    // The same user under another domain does not exist.
                    Assert.Equal(Ocx.IVS_USER_NOT_EXIST, s.IVS_OCX_Login(Data.LoginXml("operator", "Oper@456", "OTHER")));
                    Assert.Equal(0, s.IVS_OCX_Logout());
                    Assert.Null(Platform.LoggedInUser);
                    Assert.Equal(Ocx.IVS_NOT_LOGIN, s.IVS_OCX_Logout());
                }
                finally
                {
                    s.IVS_OCX_Login(Data.LoginXml("admin", "Admin@123"));
                }
            }
        }
    }
}
