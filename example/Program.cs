using System;
using System.IO;
using System.Threading;
using Common;
using Dal;
using Mode;

/// <summary>
/// Downloads one part of a video with several threads:
/// mono Example.exe SERVICE AV CID SAVEPATH, where SERVICE is put before each host name.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length < 4)
        {
            Console.Error.WriteLine("usage: mono Example.exe SERVICE AV CID SAVEPATH");
            return 2;
        }
        PublicConfig.HttpProt = args[0];
        JJDownInfo info = new JJDownInfo { Pinfo = new PInfo { Av = int.Parse(args[1]), Cid = int.Parse(args[2]), Page = 1 } };
        MulitThreadDownload download = new MulitThreadDownload(args[3], info);
        download.Start();
        while (!download.isComplete && !download.isError)
        {
            Console.WriteLine("{0:0.0}%", download.Progress);
            Thread.Sleep(500);
        }
        if (download.isError)
        {
            Console.WriteLine("error: " + download.errorMsg);
            return 1;
        }
        Console.WriteLine("saved {0} bytes to {1}", new FileInfo(args[3]).Length, args[3]);
        return 0;
    }
}
