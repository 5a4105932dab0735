/*
 * Runs an external FFmpeg executable to join a list of media files, to extract audio, and to
 * rewrite or convert a single file, each time in a hidden window. The join and audio runs get a
 * time limit that grows with the input size in bytes. A run that goes over its limit is killed and
 * started again with a slightly longer limit. GetAudio and FlvToMp4 start a randomly named copy of
 * the executable from the temporary folder, which lets Kill find that run by process name. Source
 * files are deleted only after a run that ended with exit code 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using Str = Lookup.StringLookup;

namespace Common
{
    public static class Cffmpeg
    {
        /// <summary>
        /// Writes the input paths to a new index file, passes it and the output path to FFmpeg, and
        /// returns true only when a run ends within the limit with exit code 0. FileLength only
        /// picks the first limit: above 214,572,800 bytes it is 300,000 ms, above 114,572,800 it is
        /// 150,000 ms, and otherwise, including the default 0, it is 100,000 ms. For example,
        /// 157,286,400 bytes gives 150,000 ms.
        /// </summary>
        public static bool MerGer(List<string> Files, string ToFilesPath, long FileLength = 0, bool delFiles = false)
        {
            try
            {
                NewC.CheckDownloadDir(ToFilesPath);
                int TimeOut = 60 * 1000;
                if (FileLength > 214572800)
                {
                    TimeOut = 60 * 1000 * 5;
                }
                else if (FileLength > 114572800)
                {
                    TimeOut = 60 * 1000 * 2 + 30 * 1000;
                }
                else
                {
                    TimeOut = 60 * 1000 * 1 + 40 * 1000;
                }
                // A timed-out run is killed. The loop starts another run with 600 ms more allowed
                // time and keeps going until one run finishes in time; there is no retry limit.
                while (true)
                {
                    // Every attempt builds a new index path from a random fraction, so a retry
                    // never reuses the index file of a killed run.
                    string FileIndexPath = PublicConfig.TempDir + Str.ol99ukmDA(25014) + new Random().NextDouble().ToString();
                    NewC.CheckDownloadDir(FileIndexPath);
                    // The index holds one entry per input path, in list order, so the order of
                    // Files sets the order of the join.
                    System.IO.File.WriteAllText(FileIndexPath, ListToString(Files));
                    Process p = new Process();
                    p.StartInfo.FileName = PublicConfig.FFMPEGFilePath;
                    p.StartInfo.ErrorDialog = false;
                    p.StartInfo.Arguments = string.Format(Str.ol99ukmDA(25020), FileIndexPath, ToFilesPath);
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.CreateNoWindow = false;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.Start();
                    if (!p.WaitForExit(TimeOut))
                    {
                        try { p.Kill(); } catch { }
                        p.Close();
                        try { System.IO.File.Delete(FileIndexPath); } catch { }
                        TimeOut = TimeOut + 600;
                        continue;
                    }
                    else
                    {
                        // The exit code has to be read before Close, because Close frees the
                        // process information that ExitCode reads.
                        int exitCode = p.ExitCode;
                        p.Close();
                        try { System.IO.File.Delete(FileIndexPath); } catch { }
                        if (exitCode != 0) return false;
                        // Inputs are removed only after a run ends within the time limit and
                        // without error, so a slow or failed run never loses its sources. Deletion
                        // failures are ignored.
                        if (delFiles)
                        {
                            foreach (string item in Files)
                            {
                                try
                                {
                                    System.IO.File.Delete(item);
                                }
                                catch
                                {

                                }
                            }
                        }
                        return true;
                    }
                }
            }
            catch
            {
                // Returns false when FFmpeg exits with an error or an exception occurs, for example
                // from file writing or process start.
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Builds one formatted entry per path and joins them in list order; an empty list gives an
        /// empty string.
        /// </summary>
        private static string ListToString(List<string> Files)
        {
            StringBuilder sb = new StringBuilder();
            foreach (string item in Files)
            {
                sb.Append(string.Format(Str.ol99ukmDA(25144), item));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Runs FFmpeg on FilesPath with the output ToFilesPath, using the same size-based limits
        /// as MerGer. It returns true as soon as a run ends within the limit, without reading the
        /// exit code, and returns false only when an exception is thrown inside the loop.
        /// </summary>
        public static bool GetAudio(string FilesPath, string ToFilesPath, long Mp4FileLength)
        {
            // This call is outside the try, so an exception from it reaches the caller instead of
            // becoming false.
            NewC.CheckDownloadDir(ToFilesPath);

            int TimeOut = 0;
            if (Mp4FileLength > 214572800)
            {
                TimeOut = 60 * 1000 * 5;
            }
            else if (Mp4FileLength > 114572800)
            {
                TimeOut = 60 * 1000 * 2 + 30 * 1000;
            }
            else
            {
                TimeOut = 60 * 1000 * 1 + 40 * 1000;
            }
            try
            {
                while (true)
                {
                    Process p = new Process();
                    string fp = PublicConfig.TempDir + Str.ol99ukmDA(25172) + new Random().NextDouble().ToString() + Str.ol99ukmDA(25190);
                    // Each attempt copies the executable to a random name, so the name lookup in
                    // Kill targets this run's copy rather than the shared executable.
                    System.IO.File.Copy(PublicConfig.FFMPEGFilePath, fp);
                    System.Threading.Thread.Sleep(1000);
                    p.StartInfo.FileName = fp;
                    p.StartInfo.Arguments = string.Format(Str.ol99ukmDA(25202), FilesPath, ToFilesPath);
                    p.StartInfo.ErrorDialog = false;
                    p.StartInfo.UseShellExecute = true;
                    p.StartInfo.CreateNoWindow = false;
                    p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    p.Start();
                    if (!p.WaitForExit(TimeOut))
                    {
                        TimeOut = TimeOut + 600;
                        // Process names carry no folder and no extension, so the suffix is removed
                        // from the copy's file name before the lookup by name.
                        Kill(System.IO.Path.GetFileName(fp).Replace(Str.ol99ukmDA(25190), string.Empty));
                        continue;
                    }
                    else
                    {
                        // The executable copy is removed only on this path, and any error while
                        // deleting it is ignored.
                        p.Close();
                        try
                        {
                            System.IO.File.Delete(fp);
                        }
                        catch
                        {

                        }
                        return true;
                    }
                }
            }
            catch { return false; }
        }

        /// <summary>
        /// Rewrites FilePath through FFmpeg into a side file whose name is the path with a suffix
        /// appended, then moves that file into place. The wait has no time limit, so a run that
        /// never ends blocks the caller.
        /// </summary>
        public static void FormatMp4(string FilePath)
        {
            try
            {
                string tmpPath = FilePath + Str.ol99ukmDA(25274);
                Process p = new Process();
                p.StartInfo.FileName = PublicConfig.FFMPEGFilePath;
                p.StartInfo.Arguments = string.Format(Str.ol99ukmDA(25294), FilePath, tmpPath);
                p.StartInfo.ErrorDialog = false;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                p.WaitForExit();
                int exitCode = p.ExitCode;
                p.Close();
                // The original is replaced only when FFmpeg ended without error and wrote the new
                // file. The pauses give the finished process time to release its file handles
                // before the original is replaced. Any failure is swallowed and the file stays
                // unchanged.
                if (exitCode != 0 || !System.IO.File.Exists(tmpPath)) return;
                System.Threading.Thread.Sleep(2000);
                System.IO.File.Delete(FilePath);
                System.Threading.Thread.Sleep(1000);
                System.IO.File.Move(tmpPath, FilePath);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Converts an FLV file with the same argument template as FormatMp4, writing to the FLV
        /// path with a suffix appended, so the old name stays as the stem. Like GetAudio it runs a
        /// randomly named copy of the executable, but it waits with no time limit.
        /// </summary>
        public static void FlvToMp4(string FlvFilePath)
        {
            try
            {

                string Mp4FilePath = FlvFilePath + Str.ol99ukmDA(25382);
                Process p = new Process();
                string fp = PublicConfig.TempDir + Str.ol99ukmDA(25394) + new Random().NextDouble().ToString() + Str.ol99ukmDA(25190);
                System.IO.File.Copy(PublicConfig.FFMPEGFilePath, fp);
                System.Threading.Thread.Sleep(1000);
                p.StartInfo.FileName = fp;
                p.StartInfo.Arguments = string.Format(Str.ol99ukmDA(25294), FlvFilePath, Mp4FilePath);
                p.StartInfo.ErrorDialog = false;
                p.StartInfo.UseShellExecute = true;
                p.StartInfo.CreateNoWindow = false;
                p.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                p.Start();
                p.WaitForExit();
                int exitCode = p.ExitCode;
                p.Close();
                // The pause comes after the process has ended and before its executable copy is
                // deleted, whatever the exit code.
                System.Threading.Thread.Sleep(2000);
                try
                {
                    System.IO.File.Delete(fp);
                }
                catch
                { }
                // The FLV source is deleted only when FFmpeg ended without error and wrote the MP4.
                if (exitCode == 0 && System.IO.File.Exists(Mp4FilePath))
                    System.IO.File.Delete(FlvFilePath);
            }
            catch
            { }
        }

        /// <summary>
        /// Kills every process whose name equals name and returns true. A name with no matches
        /// gives an empty array and still returns true. The first failure stops the loop, so later
        /// matches keep running, and the method returns false.
        /// </summary>
        private static bool Kill(string name)
        {
            try
            {
                Process[] ffmpeg = Process.GetProcessesByName(name);
                foreach (Process fp in ffmpeg)
                {
                    fp.Kill();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

    }
}
