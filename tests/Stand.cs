/*
 * Starts the Python server script once per test run, then points PublicConfig's file paths and
 * HttpProt at per-run values. The assembly attribute turns off parallel runs, since every test
 * shares these static settings. StandCollection binds the fixture to the collection name, so xUnit
 * creates one Stand for all classes in it and disposes it at the end.
 */
using System;
using System.Diagnostics;
using System.IO;
using Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the stand-in server on a free port for the whole run, points HttpProt at it and
    /// every file setting at a fresh folder.
    /// </summary>
    public sealed class Stand : IDisposable
    {
        public static readonly string Root = FindRoot();
        /// <summary>
        /// Static, so every test in the process shares one folder whose name ends in a 32-hex-digit
        /// GUID.
        /// </summary>
        public static readonly string Dir = Path.Combine(Path.GetTempPath(), "library-tests-" + Guid.NewGuid().ToString("N"));
        public readonly string Service;
        private readonly Process server;

        public Stand()
        {
            Directory.CreateDirectory(Dir);
            PublicConfig.TempDir = Path.Combine(Dir, "temp");
            PublicConfig.LogDir = Path.Combine(Dir, "log");
            PublicConfig.BilibiliCookieFilePath = Path.Combine(Dir, "cookie.dat");
            PublicConfig.HistoryPath = Path.Combine(Dir, "history.json");
            PublicConfig.HistoryListPath = Path.Combine(Dir, "historyList.json");
            PublicConfig.DownInfoPath = Path.Combine(Dir, "downInfo.json");
            PublicConfig.Danmu2AssFilePath = Path.Combine(Root, "stubs", "danmu2ass.py");
            // The port argument 0 leaves the choice of port to the server, which reports it on its
            // first line of output.
            server = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "server.py") + "\" 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            string line = server.StandardOutput.ReadLine();
            Service = "http://127.0.0.1:" + line.Substring("listening on ".Length) + "/";
            PublicConfig.HttpProt = Service;
        }

        public void Dispose()
        {
            server.Kill();
            Directory.Delete(Dir, true);
        }

        private static string FindRoot()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the build output folder; if no ancestor holds the script,
            // GetDirectoryName eventually returns null and Path.Combine throws.
            while (!File.Exists(Path.Combine(dir, "stubs", "server.py")))
                dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
            return dir;
        }
    }

    [CollectionDefinition("stand-in")]
    public class StandCollection : ICollectionFixture<Stand> { }
}
