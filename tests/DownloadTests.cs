using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Common;
using Dal;
using Mode;
using Xunit;

namespace Tests
{
    [Collection("stand-in")]
    public class DownloadTests
    {
        private readonly Stand stand;

        public DownloadTests(Stand stand)
        {
            this.stand = stand;
        }

        private static MulitThreadDownload Run(string savePath, int cid)
        {
            MulitThreadDownload download = new MulitThreadDownload(savePath, new JJDownInfo { Pinfo = new PInfo { Av = 9, Cid = cid, Page = 1 } });
            download.Start();
            // Waits at most 600 × 100 ms = 60 s, then returns whatever state the download reached.
            for (int i = 0; i < 600 && !download.isComplete && !download.isError; i++)
                Thread.Sleep(100);
            return download;
        }

        [Fact]
        public void DownloadsOnePartWithThreeThreadsInChunks()
        {
            // PublicConfig is static, so these settings carry into later tests in the collection.
            PublicConfig.MaxDownThreadNum = 3;
            PublicConfig.DLength = 0.02; // about 20 KB a chunk, several a thread
            string savePath = Path.Combine(Stand.Dir, "part.flv");

            MulitThreadDownload download = Run(savePath, 300);

            Assert.True(download.isComplete, download.errorMsg);
            Assert.Equal(100f, download.Progress);
            byte[] served = new WebClient().DownloadData(stand.Service + "video/main/300.flv");
            // Guards that the byte comparison covers the whole 400,000-byte part. That is about 20
            // chunks of 20 KB.
            Assert.Equal(400000, served.Length);
            Assert.Equal(served, File.ReadAllBytes(savePath));
        }

        [Fact]
        public void SpeedCapSlowsButDoesNotStopTheDownload()
        {
            PublicConfig.MaxDownThreadNum = 2;
            PublicConfig.NewMaxSpeed = 0.02f; // about 20 KB a second for all downloads
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                MulitThreadDownload download = Run(Path.Combine(Stand.Dir, "capped.flv"), 100);

                Assert.True(download.isComplete, download.errorMsg);
                // The cap must stretch part 100 past 3 s. It is reset in finally so later
                // downloads run uncapped.
                Assert.True(watch.Elapsed.TotalSeconds >= 3, watch.Elapsed.ToString());
            }
            finally
            {
                PublicConfig.NewMaxSpeed = 0;
            }
        }

        [Fact]
        public void NoAddressEndsInError()
        {
            MulitThreadDownload download = Run(Path.Combine(Stand.Dir, "none.flv"), 0);

            Assert.True(download.isError);
            Assert.False(download.isComplete);
            Assert.NotEqual("", download.errorMsg);
        }
    }
}
