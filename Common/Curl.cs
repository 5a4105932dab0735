/*
 * Downloads files by running an external curl executable, and uses a .NET HTTP request as a
 * fallback for byte-range chunks. The simple overload runs curl once and waits with no limit. The
 * range overload first checks whether the chunk file already has the full length. If not, it runs
 * curl with a per-connection rate value and a time limit, falls back to DownForNet when the file
 * is still short, and after repeated failure moves to a new random file name, which it reports
 * through outTempFileName. Progress and errors go to NewC.SetLog, tagged with the item's _av, _p
 * and _type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Windows.Forms;
using System.Net;
using Str = Lookup.StringLookup;

namespace Common
{
    public static class Curl
    {
        /// <summary>
        /// Read once in the static constructor when the class is first used, so later changes to
        /// PublicConfig.CurlPath are not seen here.
        /// </summary>
        private static readonly string CurlPath;
        static Curl()
        {
            CurlPath = PublicConfig.CurlPath;
        }

        #region 下载
        /// <summary>
        /// Runs curl once to save Url to FilePath, adding an extra argument when Gzip is set. A
        /// null Url becomes empty, and double quotes are percent-encoded as %22. The exit code and
        /// the saved file are not checked.
        /// </summary>
        public static void DownFile(string Url, string FilePath, bool Gzip = false)
        {
            Process p = new Process();
            p.StartInfo.FileName = CurlPath;
            p.StartInfo.Arguments = string.Format(Str.ol99ukmDA(25418), Gzip ? Str.ol99ukmDA(25464) : "", FilePath, (Url ?? "").Replace("\"", "%22"));
            p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            p.Start();
            p.WaitForExit();
            p.Close();
        }

        /// <summary>
        /// Shared by every call and used to name replacement chunk files.
        /// </summary>
        static Random Ran = new Random();

        /// <summary>
        /// Downloads the inclusive byte range Range[0]..Range[1] of Url into FilePath and returns
        /// true once the file holds exactly Range[1] − Range[0] + 1 bytes; for example, Range {0,
        /// 1048575} needs 1,048,576 bytes. Each failure raises count, and the loop ends with false
        /// once count passes 100. Url must not be null, because Contains is called on it before the
        /// loop and outside the try.
        /// </summary>
        public static bool DownFile(string Url, string FilePath, long[] Range, int _av, double _p, int _type, out string outTempFileName, string newCurlPath = "")
        {
            outTempFileName = FilePath;
            string _ref = Str.ol99ukmDA(25494);
            if (Url.Contains(Str.ol99ukmDA(25544))) _ref = Str.ol99ukmDA(25570);
            int t = 999999;
            // t is split across connections: in speed mode by MaxDownThreadNum + 1, otherwise by
            // MaxDownThreadNum × NowTask + 1. With MaxSpeed 2048 and 4 threads, speed mode gives
            // 2,097,152 / 5 = 419,430; with 3 tasks, the other mode gives 2,097,152 / 13 =
            // 161,319. The + 1 keeps the divisor above zero.
            if (PublicConfig.speedMode)
            {
                t = (int)(PublicConfig.MaxSpeed * 1024 / (PublicConfig.MaxDownThreadNum + 1));
            }
            else
            {
                t = (int)(PublicConfig.MaxSpeed * 1024 / (PublicConfig.MaxDownThreadNum * PublicConfig.NowTask + 1));
            }
            int count = 0;
            // Per-run limit in milliseconds, used for both curl and the HTTP fallback; DLength 2
            // gives 60,000 ms.
            int tm = (int)PublicConfig.DLength * 30 * 1000;
            SetLog(string.Format(Str.ol99ukmDA(25600), tm / 1000), _av, _p, _type);
            while (count <= 100)
            {
                try
                {
                    System.IO.FileInfo sca = new System.IO.FileInfo(FilePath);
                    // A file that already holds the full range is accepted at once, so a chunk
                    // finished by an earlier call is not fetched again.
                    if (sca.Exists && sca.Length - 1 == Range[1] - Range[0])
                    {
                        SetLog(Str.ol99ukmDA(25656), _av, _p, _type);
                        return true;
                    }
                    Process p = new Process();
                    // newCurlPath is used only when that file exists; otherwise the path read in
                    // the static constructor is used.
                    p.StartInfo.FileName = System.IO.File.Exists(newCurlPath) ? newCurlPath : CurlPath;
                    p.StartInfo.Arguments = string.Format(Str.ol99ukmDA(25710), t, _ref, FilePath, Range[0], Range[1], Url.Replace("\"", "%22"));
                    p.StartInfo.CreateNoWindow = false;
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.Start();
                    SetLog(string.Format(Str.ol99ukmDA(26062), p.StartInfo.Arguments), _av, _p, _type);
                    if (!p.WaitForExit(tm))
                    {
                        SetLog(string.Format(Str.ol99ukmDA(26106), count + 1), _av, _p, _type);
                        // A timeout adds one to count, and the same pass can add another one at
                        // the renaming step below.
                        count++;
                    }
                    try
                    {
                        // Kill is tried even after a normal exit; the exception it throws for a
                        // process that has already ended is ignored.
                        p.Kill();
                    }
                    catch
                    {

                    }
                    p.Close();
                    sca = new System.IO.FileInfo(FilePath);
                    if (!sca.Exists || sca.Length - 1 != Range[1] - Range[0])
                    {
                        SetLog(Str.ol99ukmDA(26160), _av, _p, _type);
                        // The fallback writes to the same path and sends its errors only to the
                        // log, so the length is checked again afterward.
                        DownForNet(Url, Range, FilePath, tm, _av, _p, _type);
                        sca = new System.IO.FileInfo(FilePath);
                        // If the fallback left no file, reading Length throws, and the catch below
                        // moves to a new file name.
                        if (sca.Length - 1 != Range[1] - Range[0])
                        {
                            if (count >= 3 && PublicConfig.ForcedEnabled)
                            {
                                foreach (System.IO.FileInfo fi in new System.IO.FileInfo(FilePath).Directory.GetFiles())
                                {
                                    // With forced mode on and 3 or more failures, an existing file
                                    // in the folder with the item's prefix and length Range[1] −
                                    // Range[0] + 1 is copied in as the chunk.
                                    if (fi.Name.StartsWith(string.Format(Str.ol99ukmDA(26182), _av, _p, _type)) && fi.Length == Range[1] - Range[0] + 1)
                                    {
                                        try
                                        {
                                            sca.Delete();
                                            fi.CopyTo(FilePath);
                                            return true;
                                        }
                                        catch
                                        {
                                            // This exception is caught by the loop's outer catch,
                                            // which renames and counts it like any other failure.
                                            throw new Exception(Str.ol99ukmDA(26208));
                                        }
                                    }
                                }
                            }
                            // Later attempts write to a new random name in the same folder, and
                            // outTempFileName carries that name back, so the caller must read the
                            // chunk from there.
                            outTempFileName = FilePath = new System.IO.FileInfo(FilePath).DirectoryName + string.Format(Str.ol99ukmDA(26224), Ran.NextDouble().ToString());
                            SetLog(string.Format(Str.ol99ukmDA(26244), count + 1, FilePath), _av, _p, _type);
                            count++;
                        }
                        else return true;
                    }
                    else return true;
                }
                catch (Exception ex)
                {
                    outTempFileName = FilePath = new System.IO.FileInfo(FilePath).DirectoryName + string.Format(Str.ol99ukmDA(26224), Ran.NextDouble().ToString());
                    SetLog(string.Format(Str.ol99ukmDA(26364), ex.ToString(), FilePath, count + 1), _av, _p, _type);
                    count++;
                }
            }
            SetLog(string.Format(Str.ol99ukmDA(26452), FilePath), _av, _p, _type);
            return false;
        }

        /// <summary>
        /// Requests the inclusive range through AddRange, with the given limit as the read/write
        /// timeout, and copies the body to tmpFileBlock in 1,024-byte blocks. The file is opened,
        /// and any old content truncated, only after the first read returns data, so an empty body
        /// leaves an existing file as it was. Exceptions are logged, not thrown.
        /// </summary>
        private static void DownForNet(string _downUrl, long[] ran, string tmpFileBlock, int TimeOut, int _av, double _p, int _type)
        {
            try
            {
                HttpWebRequest rq = (HttpWebRequest)HttpWebRequest.Create(_downUrl);
                rq.Method = Str.ol99ukmDA(26504);
                rq.Referer = Str.ol99ukmDA(25494);
                rq.Accept = Str.ol99ukmDA(26514);
                rq.ReadWriteTimeout = TimeOut;
                rq.Headers.Set(Str.ol99ukmDA(26520), PublicConfig.Accept_Language);
                rq.UserAgent = PublicConfig.HTTP_UserAgent;
                rq.CookieContainer = new CookieContainer();
                rq.AddRange(ran[0], ran[1]);
                using (HttpWebResponse rs = (HttpWebResponse)rq.GetResponse())
                {
                    using (System.IO.Stream rsm = rs.GetResponseStream())
                    {
                        int BufferSize = 1024;
                        byte[] b = new byte[BufferSize];
                        int first = rsm.Read(b, 0, BufferSize);
                        if (first > 0)
                        {
                            using (System.IO.FileStream fs = new System.IO.FileStream(tmpFileBlock, System.IO.FileMode.Create))
                            {
                                while (first > 0)
                                {
                                    fs.Write(b, 0, first);
                                    first = rsm.Read(b, 0, BufferSize);
                                }
                            }
                        }
                    }
                    rq.Abort();
                }
            }
            catch (Exception ex)
            {
                SetLog(string.Format(Str.ol99ukmDA(26554), ex.ToString()), _av, _p, _type);
            }
        }

        /// <summary>
        /// Forwards to NewC.SetLog, with the item identifiers first and the message last.
        /// </summary>
        private static void SetLog(string Data, int _av, double _p, int _type)
        {
            NewC.SetLog(_av, _p, _type, Data);
        }

        #endregion
    }
}
