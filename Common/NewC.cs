using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Mode;

namespace Common
{
    /// <summary>
    /// HTTP, text, time and file helpers shared by all parts.
    /// </summary>
    public static class NewC
    {
        private static HttpWebRequest CreateRequest(string Url, string Cookie, bool Gzip)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(Url);
            req.Timeout = 15000;
            req.UserAgent = PublicConfig.HTTP_UserAgent;
            req.Headers.Add("Accept-Language", PublicConfig.Accept_Language);
            if (!string.IsNullOrEmpty(Cookie))
                req.Headers.Add("Cookie", Cookie);
            if (Gzip)
                req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
            return req;
        }

        private static string ReadResponse(HttpWebRequest req)
        {
            using (HttpWebResponse res = (HttpWebResponse)req.GetResponse())
            using (StreamReader reader = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The reply's text as UTF-8; Gzip asks for a compressed reply. A failed request throws.
        /// </summary>
        public static string GET_HTTP(string Url, string Cookie, bool Gzip)
        {
            return ReadResponse(CreateRequest(Url, Cookie, Gzip));
        }

        /// <summary>
        /// Posts Data as a form and gives the reply's text, or "" when the request fails.
        /// </summary>
        public static string POST_HTTP(string Url, string Data, string Cookie, bool Gzip)
        {
            try
            {
                HttpWebRequest req = CreateRequest(Url, Cookie, Gzip);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                byte[] data = Encoding.UTF8.GetBytes(Data ?? "");
                req.ContentLength = data.Length;
                using (Stream stream = req.GetRequestStream())
                    stream.Write(data, 0, data.Length);
                return ReadResponse(req);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The text between the first Start and the End after it, with both when Include is set;
        /// "" when either is missing.
        /// </summary>
        public static string GetString(string Str, string Start, string End, bool Include)
        {
            int start = Str.IndexOf(Start, StringComparison.Ordinal);
            if (start < 0) return "";
            int from = start + Start.Length;
            int end = Str.IndexOf(End, from, StringComparison.Ordinal);
            if (end < 0) return "";
            return Include ? Str.Substring(start, end + End.Length - start) : Str.Substring(from, end - from);
        }

        /// <summary>MD5 of the UTF-8 text as hex digits, upper-case when Upper is set.</summary>
        public static string Get_MD5(string Str, bool Upper)
        {
            using (MD5 md5 = MD5.Create())
            {
                string hex = BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(Str))).Replace("-", "");
                return Upper ? hex : hex.ToLower();
            }
        }

        /// <summary>Seconds since 1970-01-01 UTC.</summary>
        public static long ConvertDateTimeInt(DateTime Time)
        {
            return (long)(Time.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        /// <summary>Creates the folder that the file at FilePath goes into.</summary>
        public static void CheckDownloadDir(string FilePath)
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(FilePath));
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
        }

        /// <summary>Free bytes on the drive that holds FilePath.</summary>
        public static long GetHardDiskFreeSpace(string FilePath)
        {
            return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(FilePath))).AvailableFreeSpace;
        }

        /// <summary>The temp file name, without extension, for one part's pieces.</summary>
        public static string GetTempFilePath(PInfo Pinfo)
        {
            return Path.Combine(PublicConfig.TempDir, string.Format("{0}_{1}_{2}", Pinfo.Av, Pinfo.Cid, Pinfo.Page));
        }

        /// <summary>Adds a line to the log of one item, named by its av, page and type.</summary>
        public static void SetLog(int Av, double P, int Type, string Data)
        {
            try
            {
                Directory.CreateDirectory(PublicConfig.LogDir);
                File.AppendAllText(Path.Combine(PublicConfig.LogDir, string.Format("{0}_{1}_{2}.log", Av, P, Type)),
                    string.Format("[{0}] {1}\r\n", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), Data));
            }
            catch { }
        }
    }
}
