/*
 * Drives the Login class through its two sign-in paths, a QR code that is polled until confirmed
 * and a password with a captcha, and then checks how User reads the saved cookie and account. Each
 * test starts signed out because the constructor clears the cookie file, the cookie setting and
 * the two private static fields Login keeps between calls. AssertSignedIn holds the shared success
 * check: the in-memory cookie has the expected pairs, and the encrypted file on disk decrypts to
 * exactly that cookie.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using Common;
using Dal.bi;
using Mode;
using Xunit;

namespace Tests
{
    [Collection("stand-in")]
    public class LoginTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this reset runs before every test;
        /// File.Delete does nothing when the file is absent.
        /// </summary>
        public LoginTests(Stand stand)
        {
            File.Delete(PublicConfig.BilibiliCookieFilePath);
            PublicConfig.BilibiliCookie = "";
            foreach (string name in new[] { "StrCookie", "sid" }) // as when the program starts
                typeof(Login).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
        }

        private static void AssertSignedIn()
        {
            // Pairs are joined with "; ", so trimming turns "sid=ab12; DedeUserID=10001" into
            // "sid=ab12" and "DedeUserID=10001" for the exact matches below.
            string[] pairs = PublicConfig.BilibiliCookie.Split(';').Select(pair => pair.Trim()).ToArray();
            Assert.Matches("^sid=[0-9a-f]+$", pairs[0]);
            Assert.Contains("DedeUserID=10001", pairs);
            Assert.Contains(pairs, pair => Regex.IsMatch(pair, "^SESSDATA=[0-9a-f]{32}$"));
            Assert.Equal(PublicConfig.BilibiliCookie, Aes.Decrypt_AES(File.ReadAllText(PublicConfig.BilibiliCookieFilePath)));
        }

        [Fact]
        public void SignsInByQrCode()
        {
            Bitmap qr = Login.GetQrImage();
            Assert.Equal(171, qr.Width);
            Assert.Equal(171, qr.Height);
            // The decoded text is the confirmation URL that is fetched further down.
            string url = new ZXing.BarcodeReader().Decode(qr).Text;

            // A poll made before the confirmation must return "-4" and must not write the cookie
            // file yet.
            Assert.Equal("-4", Login.GetLoginInfoHeart());
            Assert.False(File.Exists(PublicConfig.BilibiliCookieFilePath));
            new WebClient().DownloadString(url); // the phone confirms
            Assert.Contains("\"code\":0", Login.GetLoginInfoHeart());
            AssertSignedIn();
            Assert.Equal("-2", Login.GetLoginInfoHeart()); // the key is spent
        }

        [Fact]
        public void SignsInByPasswordAndCaptcha()
        {
            Bitmap captcha = Login.GetVerCodeImage();
            Assert.Equal(80, captcha.Width);

            // Both failures return plain messages and leave no cookie file, so the later sign-in
            // is the only thing that can create it.
            Assert.Equal("wrong user name or password", Login.LoginBilibili("demo", "wrong", "x1y2"));
            Assert.Equal("captcha missing", Login.LoginBilibili("demo", "demo-password", ""));
            Assert.False(File.Exists(PublicConfig.BilibiliCookieFilePath));
            Assert.Contains("\"status\":true", Login.LoginBilibili("demo", "demo-password", "x1y2"));
            AssertSignedIn();
        }

        [Fact]
        public void UserReadsSavedCookieAndAccount()
        {
            Assert.False(new User().IsLogin);
            File.WriteAllText(PublicConfig.BilibiliCookieFilePath, Aes.Encrypt_AES("SESSDATA=0000; DedeUserID=1"));
            User stranger = new User();
            // The file alone makes IsLogin true, yet this cookie yields an account other than the
            // demo user and the global flag stays false; both match only after the real sign-in
            // below.
            Assert.True(stranger.IsLogin);
            Assert.Equal("猿版", stranger.GetUserInfo().UName);
            Assert.False(PublicConfig.BilibiliIsLogin);

            Login.LoginBilibili("demo", "demo-password", "x1y2");
            User user = new User();
            BiliUserInfo info = user.GetUserInfo();
            Assert.True(user.IsLogin);
            Assert.True(PublicConfig.BilibiliIsLogin);
            Assert.Equal("demo", info.UName);
            Assert.Equal(10001, info.Mid);
            Assert.Equal(5, info.BCoins);
            Assert.Equal(4, info.Level_Info_Current_Level);
        }
    }
}
