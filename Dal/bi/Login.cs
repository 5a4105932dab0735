/*
 * Signs in to the bilibili passport service in one of two ways: with a user name, an RSA-encrypted
 * password and a captcha, or by polling until a QR code has been scanned. The session cookie lives
 * in static fields that every call shares. Each request sends StrCookie, and SetCookie rebuilds it
 * from sid and DedeUserID whenever a response carries a cookie collection; a successful login
 * instead appends the pairs from the Set-Cookie header. On success the cookie is copied to
 * PublicConfig.BilibiliCookie and SaveCookie writes it to disk encrypted.
 */
using Common;
using Gma.QrCodeNet.Encoding;
using Gma.QrCodeNet.Encoding.Windows.Render;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace Dal.bi
{
    /// <summary>
    /// 登录b站
    /// </summary>
    public static class Login
    {
        /// <summary>
        /// cookie值
        /// </summary>
        private static string StrCookie = "";

        /// <summary>
        /// Session ID
        /// </summary>
        private static string sid = "";

        /// <summary>
        /// 用于扫码的秘钥
        /// </summary>
        private static string oauthKey = "";

        /// <summary>
        /// 初始化SESSION
        /// </summary>
        static void Init()
        {
            // Init calls the getkey endpoint only for its cookies and discards the body. A random
            // number sent as rnd makes each URL distinct.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(string.Format("{0}passport.bilibili.com/login?act=getkey&rnd=", PublicConfig.HttpProt) + new Random().NextDouble().ToString());
            // HttpWebResponse.Cookies is only filled when the request has a CookieContainer. So
            // while StrCookie is empty, a container is attached to capture sid. Once a cookie
            // exists it is sent as a raw header instead, and the response then gives SetCookie an
            // empty collection.
            if (StrCookie == "") req.CookieContainer = new CookieContainer();
            else req.Headers.Add("Cookie", StrCookie);
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            {
                using (StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.Default))
                {
                    string txt = reader.ReadToEnd();
                    SetCookie(res.Cookies);
                }
            }
        }

        /// <summary>
        /// 设置CookieConatiner对象
        /// </summary>
        /// <param name="Cookies"></param>
        private static void SetCookie(CookieCollection Cookies)
        {
            // An empty collection leaves StrCookie untouched, which is the case for every request
            // sent without a CookieContainer.
            if (Cookies.Count == 0) return;
            string _DedeUserID = "";
            foreach (Cookie _Cookie in Cookies)
            {
                if (_Cookie.Name == "sid")
                {
                    // The first sid seen is kept for the life of the process, and later sid
                    // cookies are ignored.
                    if (sid == "") sid = _Cookie.Value;
                }
                else if (_Cookie.Name == "DedeUserID")
                {
                    _DedeUserID = _Cookie.Value;
                }
            }
            // StrCookie is rebuilt from these two names only, so any pairs appended after a login
            // are dropped if this runs later. Example: sid=ab12 with no DedeUserID cookie gives
            // "sid=ab12; DedeUserID=;".
            StrCookie = string.Format("sid={0}; DedeUserID={1};", sid, _DedeUserID);
        }

        /// <summary>
        /// 获取密匙
        /// </summary>
        /// <param name="hash">返回头部hash值</param>
        /// <returns>返回密匙字符串</returns>
        private static string GetPublicKey(out string hash)
        {
            // Same endpoint as Init, but only the Cookie header is sent. The response therefore
            // has no cookie collection, and SetCookie below changes nothing.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(string.Format("{0}passport.bilibili.com/login?act=getkey&rnd=", PublicConfig.HttpProt) + new Random().NextDouble().ToString());
            req.Headers.Add("Cookie", StrCookie);
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            {
                using (StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.Default))
                {
                    string txt = reader.ReadToEnd();
                    // The "key" field is returned as the method result and the "hash" field goes
                    // out through the hash parameter.
                    hash = NewC.GetString(txt, "hash\":", ",", false);
                    // The text between the "key":" marker and the closing brace is taken as the
                    // key. LoginBilibili removes escaped line breaks from it before using it.
                    string result = NewC.GetString(txt, "\"key\":\"", "}", false);
                    SetCookie(res.Cookies);
                    return result;
                }
            }
        }

        /// <summary>
        /// 获取Cookie值
        /// </summary>
        /// <param name="Url">Http请求地址</param>
        private static void GetCookie(string Url)
        {
            // Sends StrCookie to the given URL and passes any returned cookies to SetCookie.
            // Because no CookieContainer is attached, that collection stays empty.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url);
            req.Headers.Add("Cookie", StrCookie);
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            {
                using (StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.Default))
                {
                    string txt = reader.ReadToEnd();
                    SetCookie(res.Cookies);
                }
            }
        }

        //获取验证码图片
        /// <summary>
        /// 获取验证码图片
        /// </summary>
        /// <returns>返回Bitmap对象</returns>
        public static Bitmap GetVerCodeImage()
        {
            // Init runs first so the captcha request carries a sid whenever one was obtained. The
            // code read from this image is the vdcode that LoginBilibili posts under that same
            // session.
            Init();
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(string.Format("{0}passport.bilibili.com/captcha?rnd=", PublicConfig.HttpProt) + new Random().NextDouble().ToString());
            req.Referer = "https://account.bilibili.com/login?act=exit";
            req.Headers.Add("Accept-Language", PublicConfig.Accept_Language);
            req.UserAgent = PublicConfig.HTTP_UserAgent;
            if (StrCookie == "")
            {
                req.CookieContainer = new CookieContainer();
            }
            else
            {
                req.Headers.Add("Cookie", StrCookie);
            }
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            {
                Stream res_stream = res.GetResponseStream();
                // GDI+ needs the source stream to stay alive for as long as an Image loaded from
                // it is used. A Bitmap copy is returned so the original can be disposed together
                // with the response.
                using (Image img = Image.FromStream(res_stream))//二进制流为img
                {
                    SetCookie(res.Cookies);
                    return new Bitmap(img);
                }
            }
        }

        /// <summary>
        /// 获取移动端登录二维码
        /// </summary>
        /// <returns>返回Bitmap对象</returns>
        public static Bitmap GetQrImage()
        {
            Init();
            string json = NewC.GET_HTTP(string.Format("{0}passport.bilibili.com/qrcode/getLoginUrl", PublicConfig.HttpProt), "", false);
            Dictionary<string, object> jo_obj = JsonToDictionary.JSONToObject<Dictionary<string, object>>(json);
            // Only code "0" yields an image. Any other code returns null, and oauthKey keeps
            // whatever value it had before.
            string _code = jo_obj["code"].ToString();
            if (_code == "0")
            {
                Dictionary<string, object> jo = (Dictionary<string, object>)jo_obj["data"];
                string _url = jo["url"].ToString();
                // oauthKey is the shared state that GetLoginInfoHeart posts back, so this method
                // must succeed before polling begins.
                oauthKey = jo["oauthKey"].ToString();

                QrCode qrCode = new QrCode();
                // The encoder uses error-correction level H. The login URL itself is the content
                // encoded for the phone to scan.
                QrEncoder encoder = new QrEncoder(ErrorCorrectionLevel.H);
                encoder.TryEncode(_url, out qrCode);
                var stream = new MemoryStream();
                new GraphicsRenderer(new FixedCodeSize(171, QuietZoneModules.Two), Brushes.Black, Brushes.White).WriteToStream(qrCode.Matrix, ImageFormat.Png, stream);
                // The renderer leaves the position at the end of the MemoryStream, so it is
                // rewound or the Bitmap would read nothing. The stream stays open because the
                // returned Bitmap depends on it.
                stream.Position = 0;

                return new Bitmap(stream);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// 扫码登录，需要持续发送请求
        /// </summary>
        /// <returns></returns>
        public static string GetLoginInfoHeart()
        {
            if (oauthKey != null)
            {
                HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}passport.bilibili.com/qrcode/getLoginInfo", PublicConfig.HttpProt));
                // Each call posts the stored oauthKey once. The caller repeats the call until a
                // reply with code 0 arrives.
                myHttpWebRequest.Method = "POST";
                myHttpWebRequest.KeepAlive = true;
                myHttpWebRequest.Referer = "https://passport.bilibili.com/login";
                myHttpWebRequest.Accept = "application/json, text/javascript, */*; q=0.01";
                myHttpWebRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                myHttpWebRequest.UserAgent = PublicConfig.HTTP_UserAgent;
                myHttpWebRequest.Headers.Add("Accept-Language", PublicConfig.Accept_Language);
                myHttpWebRequest.Headers.Add("Origin", "https://passport.bilibili.com");
                myHttpWebRequest.Headers.Add("Cookie", StrCookie);
                //填充POST数据
                byte[] data = Encoding.UTF8.GetBytes(string.Format("oauthKey={0}&gourl=https%3A%2F%2Faccount.bilibili.com%2Faccount%2Fhome", oauthKey));
                // ContentLength must be set before GetRequestStream is called and the body is
                // written.
                myHttpWebRequest.ContentLength = data.Length;
                using (var stream = myHttpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                //发送请求，获取请求数据
                HttpWebResponse myWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
                //获取返回请求(接口返回的数据)
                using (StreamReader sr = new StreamReader(myWebResponse.GetResponseStream(), Encoding.UTF8))
                {
                    string retString = sr.ReadToEnd();
                    Dictionary<string, object> jo_obj = JsonToDictionary.JSONToObject<Dictionary<string, object>>(retString);
                    // Any code but 0 (-4: the scan is not finished yet) means no login; the data
                    // value is returned and no cookie is stored, so the caller keeps polling.
                    if (jo_obj["code"].ToString() != "0")
                    {
                        return jo_obj["data"].ToString();
                    }
                    //保存返回的Cookies
                    // Several cookies folded into one header are parted by ",", so both ";" and ","
                    // end a pair.
                    string[] _sa = myWebResponse.Headers["Set-Cookie"].ToString().Replace("HttpOnly", "").Split(';', ',');
                    // Each fragment is treated as a name=value pair, and the uid, expires and
                    // Max-Age names are skipped. Fragments with no "=" throw on _ss[1] and are
                    // dropped by the empty catch. Examples are the blank left where HttpOnly was
                    // removed, or the date part after the comma inside an expires value.
                    foreach (string _s in _sa)
                    {
                        try
                        {
                            string[] _ss = _s.Split('=');
                            if (_ss[0].Trim() == "uid")
                            {
                                continue;
                            }
                            else if (_ss[0].Trim() == "expires")
                            {
                                continue;
                            }
                            else if (_ss[0].Trim() == "Max-Age")
                            {
                                continue;
                            }
                            // Pairs are appended to what StrCookie already holds, so the sid and
                            // DedeUserID from SetCookie stay in front. A value that contains "="
                            // keeps only the text before its second "=".
                            StrCookie += string.Format("{0}={1};", _ss[0].Trim(), _ss[1].Trim());
                        }
                        catch { }
                    }

                    //当前cookie，包含名字、时间戳等各种信息
                    Common.PublicConfig.BilibiliCookie = StrCookie;
                    // The reply is returned even if saving fails, because SaveCookie swallows its
                    // own errors.
                    SaveCookie();
                    //返回某些信息
                    return retString;
                }
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// 校验证书
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="UserName">用户名</param>
        /// <param name="Password">密码</param>
        /// <param name="Code">验证码</param>
        /// <returns>返回登录状态</returns>
        public static string LoginBilibili(string UserName, string Password, string Code)
        {
            try
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                string hashResult = string.Empty;
                // The hash is put in front of the password before RSA encryption with the fetched
                // key, so both must come from the same getkey reply. Literal "\n" sequences in the
                // JSON text of the key are removed first.
                string publicKey = GetPublicKey(out hashResult).Replace("\\n", "");
                Password = RSAFromPkcs8.EncryptData(hashResult + Password, publicKey, "utf-8");

                // The user name and the encrypted password are URL-encoded so that characters such
                // as & or + in them cannot split or change the form fields. The captcha code is
                // sent as typed.
                string postdata = string.Format("userid={0}&pwd={1}&vdcode={2}", HttpUtility.UrlEncode(UserName, Encoding.UTF8), HttpUtility.UrlEncode(Password, Encoding.UTF8), Code);
                HttpWebRequest myHttpWebRequest = (HttpWebRequest)WebRequest.Create(string.Format("{0}passport.bilibili.com/ajax/miniLogin/login", PublicConfig.HttpProt));
                if (Common.PublicConfig.Debug)
                {
                    File.WriteAllText("D://bilibili_login.txt", postdata);
                }

                myHttpWebRequest.ProtocolVersion = HttpVersion.Version10;
                myHttpWebRequest.Method = "POST";
                myHttpWebRequest.KeepAlive = true;
                myHttpWebRequest.Referer = "https://account.bilibili.com/login?act=exit";
                myHttpWebRequest.Accept = "application/json, text/javascript, */*; q=0.01";
                myHttpWebRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                myHttpWebRequest.UserAgent = PublicConfig.HTTP_UserAgent;
                myHttpWebRequest.Headers.Add("Accept-Language", PublicConfig.Accept_Language);
                myHttpWebRequest.Headers.Add("Origin", "https://passport.bilibili.com");
                myHttpWebRequest.Headers.Add("Cookie", StrCookie);

                //填充POST数据
                byte[] data = Encoding.UTF8.GetBytes(postdata);
                // The byte count of the UTF-8 body is declared before GetRequestStream writes it.
                myHttpWebRequest.ContentLength = data.Length;
                using (Stream stream = myHttpWebRequest.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                //发送请求，获取请求数据
                HttpWebResponse myWebResponse = (HttpWebResponse)myHttpWebRequest.GetResponse();
                //获取返回请求(接口返回的数据)
                using (StreamReader sr = new StreamReader(myWebResponse.GetResponseStream(), Encoding.UTF8))
                {
                    string retString = sr.ReadToEnd();
                    if (Common.PublicConfig.Debug)
                    {
                        File.WriteAllText("D://bilibili_login2.txt", retString);
                    }

                    Dictionary<string, object> _jo_obj = JsonToDictionary.JSONToObject<Dictionary<string, object>>(retString);
                    // A reply with more than two top-level keys counts as a failure, and a message
                    // is returned instead of cookies. The message is taken from data; if data is
                    // missing, is not an object or has no message, the catch reads the top-level
                    // message.
                    if (_jo_obj.Count > 2)
                    {
                        try
                        {
                            return ((Dictionary<string, object>)_jo_obj["data"])["message"].ToString();
                        }
                        catch
                        {
                            return _jo_obj["message"].ToString();
                        }
                    }

                    //保存返回的Cookies
                    string[] _sa = myWebResponse.Headers["Set-Cookie"].ToString().Replace("HttpOnly", "").Split(';', ',');
                    // The same filtering as in GetLoginInfoHeart: uid, expires and Max-Age are
                    // skipped, fragments without "=" throw and are dropped, and every other pair
                    // is appended to StrCookie.
                    foreach (string _s in _sa)
                    {
                        try
                        {
                            string[] _ss = _s.Split('=');
                            if (_ss[0].Trim() == "uid")
                            {
                                continue;
                            }
                            else if (_ss[0].Trim() == "expires")
                            {
                                continue;
                            }
                            else if (_ss[0].Trim() == "Max-Age")
                            {
                                continue;
                            }
                            // Several cookies folded into one header are parted by "," as well
                            // as ";", so no attribute stays in front of the next cookie's name.
                            StrCookie += string.Format("{0}={1};", _ss[0].Trim(), _ss[1].Trim());
                        }
                        catch { }
                    }

                    //当前cookie，包含名字、时间戳等各种信息
                    Common.PublicConfig.BilibiliCookie = StrCookie;
                    // Only this path and the QR polling path call SaveCookie, so the stored file
                    // always holds a cookie that followed a reply read as a success.
                    SaveCookie();
                    //返回某些信息
                    return retString;
                }
            }
            catch (Exception)
            {
                // Every failure, whether from the network, JSON parsing, the encryption or a reply
                // with no Set-Cookie header, reaches the caller as an empty string rather than an
                // exception.
                return "";
            }
        }

        /// <summary>
        /// 保存登录cookie
        /// </summary>
        private static void SaveCookie()
        {
            try
            {
                // The encrypted text is what User's constructor decrypts from the same path. Write
                // errors are swallowed so the login reply is still returned.
                string enAes = Common.Aes.Encrypt_AES(Common.PublicConfig.BilibiliCookie);
                File.WriteAllText(Common.PublicConfig.BilibiliCookieFilePath, enAes);
            }
            catch { }
        }
    }
}
