/*
 * Checks the helpers that reach outside the process: the shutdown and monitor calls, FFmpeg runs
 * and Curl chunk downloads. Settings live in the shared static PublicConfig and files in the Stand
 * folder, so the curl timeout test puts DLength back when it is done.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Common;
using Xunit;

namespace Tests
{
    [Collection("stand-in")]
    public class SystemTests
    {
        public SystemTests(Stand stand)
        {
        }

        [Fact]
        public void SessionAndMonitorCallsReachTheWin32StandIn()
        {
            string log = Path.Combine(Stand.Dir, "winapi.log");
            // The calls are logged to the file this variable names; any other lines in it are
            // filtered out below.
            Environment.SetEnvironmentVariable("WINAPI_STUB_LOG", log);

            SystemFunctionShutdown.Reboot();
            SystemFunctionShutdown.PowerOff();
            SystemFunctionShutdown.LogOff();
            SystemFunctionShutdown.Shutdown();
            SystemFunctionShutdown.CloseMonitor();
            SystemFunctionShutdown.OpenMonitor();

            string[] calls = File.ReadAllLines(log).Where(line => line.StartsWith("ExitWindowsEx") || line.StartsWith("SendMessage")).ToArray();
            // The expected lines follow the six calls above in order, so reordering the calls
            // means reordering this array.
            Assert.Equal(new[] { "ExitWindowsEx 6 0", "ExitWindowsEx 12 0", "ExitWindowsEx 4 0", "ExitWindowsEx 5 0",
                "SendMessage 0xffff 0x112 0xf170 2", "SendMessage 0xffff 0x112 0xf170 -1" }, calls);
        }

        [Fact]
        public void FailedFfmpegLeavesItsSources()
        {
            // /bin/false always exits with a failure code, so every FFmpeg run fails and the test
            // checks that the three sources keep their "video" content.
            PublicConfig.FFMPEGFilePath = "/bin/false"; // an FFmpeg that fails
            string[] files = { Path.Combine(Stand.Dir, "1.flv"), Path.Combine(Stand.Dir, "2.flv"), Path.Combine(Stand.Dir, "3.mp4") };
            foreach (string file in files)
                File.WriteAllText(file, "video");

            Assert.False(Cffmpeg.MerGer(files.Take(2).ToList(), Path.Combine(Stand.Dir, "all.mp4"), 10, true));
            Cffmpeg.FlvToMp4(files[1]);
            Cffmpeg.FormatMp4(files[2]);
            Assert.All(files, file => Assert.Equal("video", File.ReadAllText(file)));
        }

        [Fact]
        public void CurlEndsARunThatTimesOut()
        {
            string curl = Path.Combine(Stand.Dir, "slow-curl");
            File.WriteAllText(curl, "#!/bin/sh\nsleep 20\n");
            Process.Start("chmod", "+x " + curl).WaitForExit();
            PublicConfig.DLength = 0; // no time at all, so every run times out
            try
            {
                // The hidden retry-name format is empty here, so the retries climb to the root and end in an exception.
                Curl.DownFile("http://127.0.0.1:1/none.flv", Path.Combine(Stand.Dir, "0_999.id"), new long[] { 0, 999 }, 7, 1, 0, out string used, curl);
            }
            catch (ArgumentException) { }
            finally
            {
                // Restored in finally so later tests do not inherit the zero limit, even when
                // DownFile throws.
                PublicConfig.DLength = 1;
            }
            // Gives the killed curl time to leave /proc before the scan.
            Thread.Sleep(500);
            Assert.DoesNotContain(Directory.GetDirectories("/proc"), dir =>
            {
                // A process can exit between the listing and the read, so an IOException counts as
                // no match.
                try { return File.ReadAllText(dir + "/cmdline").Contains(curl); } catch (IOException) { return false; }
            });
        }

        [Fact]
        public void CurlTakesAFinishedChunkAsDone()
        {
            string chunk = Path.Combine(Stand.Dir, "0_1023.id");
            // 1024 bytes exactly fill the inclusive range 0 to 1023, and the URL points at port 1
            // on the local host, so the true result has to come from the file already on disk,
            // with the same path returned.
            File.WriteAllBytes(chunk, new byte[1024]);

            Assert.True(Curl.DownFile("http://127.0.0.1:1/none.flv", chunk, new long[] { 0, 1023 }, 7, 1, 0, out string used));
            Assert.Equal(chunk, used);
        }
    }
}
