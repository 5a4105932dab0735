using System;
using System.IO;
using System.Linq;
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
            Environment.SetEnvironmentVariable("WINAPI_STUB_LOG", log);

            SystemFunctionShutdown.Reboot();
            SystemFunctionShutdown.PowerOff();
            SystemFunctionShutdown.LogOff();
            SystemFunctionShutdown.Shutdown();
            SystemFunctionShutdown.CloseMonitor();
            SystemFunctionShutdown.OpenMonitor();

            string[] calls = File.ReadAllLines(log).Where(line => line.StartsWith("ExitWindowsEx") || line.StartsWith("SendMessage")).ToArray();
            Assert.Equal(new[] { "ExitWindowsEx 6 0", "ExitWindowsEx 12 0", "ExitWindowsEx 4 0", "ExitWindowsEx 5 0",
                "SendMessage 0xffff 0x112 0xf170 2", "SendMessage 0xffff 0x112 0xf170 -1" }, calls);
        }

        [Fact]
        public void CurlTakesAFinishedChunkAsDone()
        {
            string chunk = Path.Combine(Stand.Dir, "0_1023.id");
            File.WriteAllBytes(chunk, new byte[1024]);

            Assert.True(Curl.DownFile("http://127.0.0.1:1/none.flv", chunk, new long[] { 0, 1023 }, 7, 1, 0, out string used));
            Assert.Equal(chunk, used);
        }
    }
}
