/*
 * Downloads one part of a Bilibili video to savePath by splitting its byte range across several
 * threads, each fetching its slice in smaller chunks with HTTP Range requests. Start launches two
 * threads: a timer thread that clears the per-second byte counter, and a setup thread that
 * resolves and probes candidate URLs, sets fileSize and starts one Download thread per slice. Each
 * Download thread writes chunk files through DownloadForRestClient and ChunkWriter, joins them
 * into its slice file and reports to DownloadComplete, which joins the slices once every thread
 * has reported. Callers watch the public flags and Progress. Setting isPause makes the running
 * copies return and stops new chunks; Stop closes open streams and aborts the threads.
 */
namespace Dal
{
	using Common;
	using Mode;
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Threading;
	
	public class MulitThreadDownload
	{
		public delegate void FilterURLHandler(List<string> tempUrl, List<string> downUrls);
		
		/// <summary>
		/// Holds the progress of one chunk request and is shared by all of its retry attempts.
		/// downloadLength counts the bytes written by the current attempt; it is compared with the
		/// range span to judge success, and subtracted again before a retry.
		/// </summary>
		private sealed class DownloadState
		{
			public MulitThreadDownload owner;
			public long downloadLength;
		}
		
		/// <summary>
		/// Pairs one attempt's output file with the shared chunk state. RestSharp calls
		/// WriteToStream with the response body.
		/// </summary>
		private sealed class ChunkWriter
		{
			public FileStream fileStream;
			public MulitThreadDownload.DownloadState state;
			internal void WriteToStream(Stream stream)
			{
				int bufferSize = 10240;
				byte[] buffer = new byte[bufferSize];
				int read = stream.Read(buffer, 0, bufferSize);
				while (read > 0)
				{
					// A pause ends the copy in the middle of the body; DownloadForRestClient then
					// sees isPause and returns false.
					if (this.state.owner.isPause)
					{
						return;
					}
					// The global cap applies only when NewMaxSpeed is set. It waits while the
					// shared PublicVar.DownLength exceeds NewMaxSpeed MB (for example, 2 gives
					// 2097152 bytes), and only then counts this buffer into it.
					if (PublicConfig.NewMaxSpeed > 0f)
					{
						while (true)
						{
							if (!(PublicVar.DownLength > PublicConfig.NewMaxSpeed * 1024f * 1024f))
							{
								break;
							}
							Thread.Sleep(100);
						}
						Interlocked.Add(ref PublicVar.DownLength, read);
					}
					while (true)
					{
						// Blocks while DownLength is above 358400 bytes (350 KB); Thread_Timer
						// zeroes it every second, and this writer adds what it reads.
						if (!(this.state.owner.DownLength > 358400L))
						{
							break;
						}
						Thread.Sleep(100);
					}
					// DownLength feeds the per-second cap above, allDownloadSize feeds Progress,
					// and downloadLength is this chunk's own count.
					Interlocked.Add(ref this.state.owner.DownLength, read);
					Interlocked.Add(ref this.state.owner.allDownloadSize, read);
					this.state.downloadLength += read;
					this.fileStream.Write(buffer, 0, read);
					read = stream.Read(buffer, 0, bufferSize);
				}
			}
		}
		
		/// <summary>
		/// Checked by the writers, by Download and by DownloadForRestClient. Once it is set, no
		/// further chunk starts and running copies stop after their current buffer.
		/// </summary>
		public bool isPause;
		
		public bool isMerge;
		
		public bool isError;
		
		public bool isComplete;
		
		public bool isExit;
		
		/// <summary>
		/// Updated with Interlocked from every thread. It includes chunks reused from disk, and a
		/// retried chunk's partial bytes are taken back out.
		/// </summary>
		public long allDownloadSize;
		
		/// <summary>
		/// Length reported by the first URL probed in FilterURL; it stays zero until then.
		/// </summary>
		public long fileSize;
		
		/// <summary>
		/// Selects which entry of Durls is downloaded.
		/// </summary>
		public int partIndex;
		
		public string errorMsg;
		
		private readonly Random Ran;
		
		private JJDownInfo Dinfo;
		
		private readonly string savePath;
		
		private readonly string logPath;
		
		private List<string> downloadTempFiles;
		
		private List<Thread> threads;
		
		/// <summary>
		/// Holds the last non-empty URL list. GetDownUrls returns this very list, so rotating a
		/// failed URL in DownloadForRestClient also reorders it for other callers that hold it.
		/// </summary>
		private List<string> bakDownUrls;
		
		/// <summary>
		/// Number of slices and threads, read once from config. DownloadComplete merges when this
		/// many threads have reported.
		/// </summary>
		private readonly int maxThreadNum;
		
		private int completeThreadNum;
		
		private readonly object completeThreadNum_lock;
		
		/// <summary>
		/// Bytes received by this instance since Thread_Timer last zeroed it.
		/// </summary>
		private long DownLength;
		
		/// <summary>
		/// Open chunk files, kept so that Stop can close them. Access is guarded by locking the
		/// list itself.
		/// </summary>
		private List<FileStream> fileStreams;
		
		/// <summary>
		/// Percentage of fileSize counted so far; for example, 512 of 2048 bytes gives 25. It
		/// returns zero while either value is zero, which also avoids dividing by zero.
		/// </summary>
		public float Progress
		{
			get
			{
				if (this.allDownloadSize == 0L || this.fileSize == 0L)
				{
					return 0f;
				}
				else
				{
					return (float)this.allDownloadSize / this.fileSize * 100f;
				}
			}
		}
		
		/// <summary>
		/// Field defaults are set first and then overwritten from the arguments. The log goes to
		/// LogDir under the save file's name plus .log.
		/// </summary>
		public MulitThreadDownload(string _savePath, JJDownInfo DInfo, int _partIndex = 0)
		{
			this.isPause = false;
			this.isMerge = false;
			this.isError = false;
			this.isComplete = false;
			this.isExit = false;
			this.allDownloadSize = 0L;
			this.fileSize = 0L;
			this.partIndex = 0;
			this.errorMsg = "";
			this.Ran = new Random();
			this.Dinfo = new JJDownInfo();
			this.savePath = "";
			this.logPath = "";
			this.downloadTempFiles = new List<string>();
			this.threads = new List<Thread>();
			this.bakDownUrls = new List<string>();
			this.maxThreadNum = PublicConfig.MaxDownThreadNum;
			this.completeThreadNum = 0;
			this.completeThreadNum_lock = new object();
			this.DownLength = 0L;
			this.fileStreams = new List<FileStream>();
			this.partIndex = _partIndex;
			this.Dinfo = DInfo;
			this.savePath = _savePath;
			this.logPath = PublicConfig.LogDir + "\\" + new FileInfo(_savePath).Name + ".log";
			// This setting is process-wide: it raises the per-host connection cap of
			// ServicePointManager so that many parallel requests to one host can run at once.
			ServicePointManager.DefaultConnectionLimit = 1024;
		}
		
		/// <summary>
		/// Any write error is swallowed, so logging never interrupts a download.
		/// </summary>
		private void SetLog(string data)
		{
			try
			{
				File.AppendAllText(this.logPath, string.Format("[{0}] {1}\r\n", DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"), data));
			}
			catch
			{
			}
		}
		
		/// <summary>
		/// Returns at once. Both threads are background threads, so they don't keep the process
		/// alive.
		/// </summary>
		public void Start()
		{
			this.SetLog(string.Format("开始下载：{0}。", this.savePath));
			new Thread(new ThreadStart(this.Thread_Timer))
			{
				IsBackground = true
			}.Start();
			new Thread(new ThreadStart(this.Thread_Start))
			{
				IsBackground = true
			}.Start();
		}
		
		/// <summary>
		/// Closing the streams makes a writer's next Write on them throw. isExit is set in finally,
		/// so Thread_Timer ends even if closing or aborting throws.
		/// </summary>
		public void Stop()
		{
			try
			{
				try
				{
					lock (this.fileStreams)
					foreach (FileStream current in this.fileStreams)
					{
						try
						{
							current.Close();
						}
						catch
						{
						}
					}
					foreach (Thread current2 in this.threads)
					{
						try
						{
							current2.Abort();
						}
						catch
						{
						}
					}
				}
				catch
				{
				}
			}
			finally
			{
				this.isExit = true;
			}
		}
		
		/// <summary>
		/// Writes name and value straight into the header collection's non-public InnerCollection
		/// via reflection, which skips WebHeaderCollection's own header checks. If that property is
		/// absent, nothing is set.
		/// </summary>
		private static void SetHeaderValue(WebHeaderCollection header, string name, string value)
		{
			System.Reflection.PropertyInfo property = typeof(WebHeaderCollection).GetProperty("InnerCollection", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
			if (property != null)
			{
				System.Collections.Specialized.NameValueCollection nameValueCollection = property.GetValue(header, null) as System.Collections.Specialized.NameValueCollection;
				nameValueCollection[name] = value;
			}
		}
		
		private void Thread_Timer()
		{
			// Runs until this download or the whole application exits, and clears the per-second
			// counter once a second.
			while (!PublicVar.IsExit && !this.isExit)
			{
				try
				{
					Thread.Sleep(1000);
					this.DownLength = 0L;
				}
				catch
				{
				}
			}
		}
		
		private void Thread_Start()
		{
			// fileSize is reset to zero so that the first mirror that answers in
			// FilterURL sets it anew.
			this.fileSize = 0L;
			List<string> downUrls = this.GetDownUrls();
			StringBuilder stringBuilder = new StringBuilder();
			foreach (string current in downUrls)
			{
				stringBuilder.Append(current + "\r\n");
			}
			this.SetLog(string.Format("获取到可用下载地址：{0}", stringBuilder.ToString()));
			FileInfo fileInfo = new FileInfo(this.savePath);
			// An existing file is taken as finished only when a mirror answered with its length.
			if (downUrls.Count > 0 && fileInfo.Exists && fileInfo.Length == this.fileSize)
			{
				this.allDownloadSize = this.fileSize;
				Thread.Sleep(1100);
				this.isComplete = true;
				this.isExit = true;
				this.SetLog("下载已经存在，直接返回。");
			}
			else
			{
				if (downUrls.Count == 0)
				{
					this.errorMsg = "找不到可用的下载地址";
					this.isError = true;
					this.Stop();
					this.isPause = true;
					this.SetLog("找不到可用的下载地址");
				}
				else
				{
					// Free space on the target drive must cover the whole file before any thread
					// starts.
					if (Common.NewC.GetHardDiskFreeSpace(this.savePath) < this.fileSize)
					{
						this.errorMsg = Common.Language.GetMsg("磁盘空间不足。");
						this.isError = true;
						this.Stop();
						this.isPause = true;
					}
					else
					{
						this.SetLog(string.Format("开启{0}个线程下载", this.maxThreadNum));
						string tempFilePath = Common.NewC.GetTempFilePath(this.Dinfo.Pinfo);
						// Splits fileSize into maxThreadNum inclusive ranges. With fileSize 1000
						// and 3 threads, partSize is 333 and remainder is 1, giving 0-332, 333-665
						// and, for the last thread, 666-1000, which also takes the remainder.
						for (int i = 0; i < this.maxThreadNum; i++)
						{
							string threadFile = string.Format("{0}.{1}.TD", tempFilePath, i);
							// downloadTempFiles keeps the slice files in thread order, which is
							// the order DownloadComplete joins them in.
							this.downloadTempFiles.Add(threadFile);
							long partSize = this.fileSize / this.maxThreadNum;
							long remainder = this.fileSize % this.maxThreadNum;
							List<long> bounds = new List<long>();
							bounds.Add(i * partSize);
							if (this.maxThreadNum - 1 == i)
							{
								bounds.Add(i * partSize + partSize + remainder);
							}
							else
							{
								bounds.Add(i * partSize + partSize - 1L);
							}
							long[] range = new long[]
							{
								bounds[0],
								bounds[1]
							};
							this.SetLog(string.Format("线程范围{0}-{1}", bounds[0], bounds[1]));
							Thread thread = new Thread(new ParameterizedThreadStart(this.Download))
							{
								IsBackground = true
							};
							this.threads.Add(thread);
							thread.Start(new object[]
							{
								threadFile,
								range
							});
							Thread.Sleep(1000);
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Probes each URL with a 5-second request and keeps those whose Content-Length equals
		/// fileSize. Only the first entry may set fileSize, and only while it is zero. If that
		/// probe throws, fileSize stays zero, and a later URL then matches only if it reports a
		/// length of zero. A URL whose request throws is dropped silently.
		/// </summary>
		private void FilterURL(List<string> tempUrl, List<string> downUrls)
		{
			foreach (string current in tempUrl)
			{
				try
				{
					HttpWebRequest httpWebRequest = (HttpWebRequest)WebRequest.Create(current);
					httpWebRequest.Timeout = 5000;
					httpWebRequest.ReadWriteTimeout = 5000;
					httpWebRequest.Referer = string.Format("http://www.bilibili.com/video/av{0}", this.Dinfo.Pinfo.Av);
					httpWebRequest.UserAgent = PublicConfig.HTTP_UserAgent;
					HttpWebResponse httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
					if (tempUrl.IndexOf(current) == 0 && this.fileSize == 0L)
					{
						this.fileSize = httpWebResponse.ContentLength;
					}
					if (httpWebResponse.ContentLength == this.fileSize)
					{
						downUrls.Add(current);
					}
					httpWebRequest.Abort();
					httpWebResponse.Close();
				}
				catch
				{
				}
			}
		}
		
		/// <summary>
		/// Makes at most ten GetDownInfo calls in total across all rounds, and moves URLs whose
		/// host contains upos-hz to the end. If probing leaves nothing, it falls back to
		/// bakDownUrls; if that is also empty, it waits five seconds and tries again. Once the ten
		/// tries are spent, the info stays null, the access throws, and the catch returns
		/// bakDownUrls.
		/// </summary>
		private List<string> GetDownUrls()
		{
			try
			{
				int tries = 0;
				BiliDownInfo biliDownInfo;
				List<string> orderedUrls;
				List<string> downUrls;
				while (true)
				{
					biliDownInfo = null;
					while ((biliDownInfo == null || biliDownInfo.Durls.Count == 0) && tries++ < 10)
					{
						biliDownInfo = Bilibili.GetDownInfo(this.Dinfo.Pinfo, this.Dinfo.Have1080P && this.Dinfo.Is1080P);
						if (biliDownInfo.Durls.Count == 0)
						{
							Thread.Sleep(1000);
						}
					}
					orderedUrls = new List<string>();
					downUrls = new List<string>();
					List<string> uposUrls = new List<string>();
					foreach (string url in biliDownInfo.Durls[this.partIndex].Urls)
					{
						if (new Uri(url).Host.ToLower().Contains("upos-hz"))
						{
							uposUrls.Add(url);
						}
						else
						{
							orderedUrls.Add(url);
						}
					}
					foreach (string uposUrl in uposUrls)
					{
						orderedUrls.Add(uposUrl);
					}
					this.FilterURL(orderedUrls, downUrls);
					if (downUrls.Count == 0)
					{
						downUrls = this.bakDownUrls;
					}
					else
					{
						this.bakDownUrls = downUrls;
					}
					if (downUrls.Count != 0)
					{
						break;
					}
					Thread.Sleep(5000);
				}
				Debug.WriteLine("重新获取的播放地址为：" + downUrls[0]);
				return downUrls;
			}
			catch
			{
				return this.bakDownUrls;
			}
		}
		
		/// <summary>
		/// Fetches one slice in chunks of DLength MB, asking GetDownUrls for a list before each
		/// chunk. With range 0-332 and a 100-byte chunk, the chunks are 0-99, 100-199, 200-299 and
		/// 300-332; the last end is clamped to the slice end.
		/// </summary>
		private void Download(object o)
		{
			string filePath = (o as object[])[0] as string;
			long[] threadRange = (o as object[])[1] as long[];
			// span is end minus start, which is one less than the byte count of the inclusive
			// range.
			long span = threadRange[1] - threadRange[0];
			long remaining = span;
			long chunkSize = (long)(PublicConfig.DLength * 1024.0 * 1024.0);
			List<string> chunkFiles = new List<string>();
			while (remaining > 0L)
			{
				if (this.isPause)
				{
					this.Stop();
					return;
				}
				long chunkEnd = span - remaining + chunkSize + threadRange[0] - 1L;
				if (chunkEnd > threadRange[1])
				{
					chunkEnd = threadRange[1];
				}
				long[] range = new long[]
				{
					span - remaining + threadRange[0],
					chunkEnd
				};
				remaining -= chunkSize;
				// Chunk names carry their range, so a later run with the same ranges can reuse a
				// finished chunk.
				string chunkFile = string.Format("{0}.{1}_{2}.id", filePath.Replace(".TD", ""), range[0], range[1]);
				chunkFiles.Add(chunkFile);
				// On failure the whole download is stopped and paused. isError is set only when
				// the failure did not come from a pause.
				if (!this.DownloadForRestClient(this.GetDownUrls(), chunkFile, range))
				{
					this.errorMsg = "下载失败";
					if (!this.isPause)
					{
						this.isError = true;
					}
					this.Stop();
					this.isPause = true;
					this.SetLog(string.Format("【{0}】下载错误次数超出最大限制次数。", filePath));
					return;
				}
			}
			// chunkFiles is in ascending range order, so the slice file receives its bytes in
			// order.
			this.MergeFile(filePath, chunkFiles);
			this.DownloadComplete();
		}
		
		/// <summary>
		/// Fetches one inclusive range into filePath, retrying on short or failed responses, and
		/// returns true once the file is complete. Each attempt first takes its previous partial
		/// bytes back out of allDownloadSize, then truncates the file and streams the body through
		/// ChunkWriter.
		/// </summary>
		private bool DownloadForRestClient(List<string> downUrls, string filePath, long[] range)
		{
			MulitThreadDownload.DownloadState state = new MulitThreadDownload.DownloadState();
			state.owner = this;
			Common.NewC.CheckDownloadDir(filePath);
			if (downUrls.Count == 0)
			{
				this.SetLog("地址无法下载");
				return false;
			}
			else
			{
				if (this.isPause)
				{
					return false;
				}
				else
				{
					long span = range[1] - range[0];
					state.downloadLength = 0L;
					int errorCount = 0;
					while (state.downloadLength < span)
					{
						MulitThreadDownload.ChunkWriter writer = new MulitThreadDownload.ChunkWriter();
						writer.state = state;
						Interlocked.Add(ref this.allDownloadSize, -writer.state.downloadLength);
						writer.state.downloadLength = 0L;
						FileInfo fileInfo = new FileInfo(filePath);
						// A file of span + 1 bytes already holds the whole inclusive range, so it
						// is counted and kept.
						if (fileInfo.Exists && fileInfo.Length == span + 1L)
						{
							Interlocked.Add(ref this.allDownloadSize, fileInfo.Length);
							this.SetLog(string.Format("【{0}】已存在，且大小正确，不需要重新下载。", filePath));
							return true;
						}
						writer.fileStream = new FileStream(filePath, FileMode.Create);
						lock (this.fileStreams)
						this.fileStreams.Add(writer.fileStream);
						RestSharp.RestClient restClient = new RestSharp.RestClient(downUrls[0])
						{
							ReadWriteTimeout = 15000,
							Timeout = 15000,
							UserAgent = "bilili_live/20170301"
						};
						RestSharp.RestRequest restRequest = new RestSharp.RestRequest(RestSharp.Method.GET);
						restRequest.AddHeader("Referer", string.Format("http://www.bilibili.com/video/av{0}", this.Dinfo.Pinfo.Av));
						restRequest.AddHeader("Range", string.Format("bytes={0}-{1}", range[0], range[1]));
						// WriteToStream copies the body as it arrives, so the chunk is never held
						// in memory whole.
						restRequest.ResponseWriter = new Action<Stream>(writer.WriteToStream);
						restClient.Execute(restRequest);
						writer.fileStream.Close();
						if (this.isPause)
						{
							return false;
						}
						// A count of either span or span + 1 passes; for example, range 100-199
						// passes with 99 or 100 bytes.
						if (writer.state.downloadLength == span + 1L || writer.state.downloadLength == span)
						{
							this.SetLog(string.Format("【{0}】下载完成且大小正确。", filePath));
							return true;
						}
						// errorCount is compared before it is incremented, so a
						// MaxDownloadErrorNum of 3 allows four failed attempts before giving up.
						if (errorCount++ >= PublicConfig.MaxDownloadErrorNum)
						{
							this.SetLog(string.Format("【{0}】下载错误次数超出最大限制次数{1}。", filePath, PublicConfig.MaxDownloadErrorNum));
							return false;
						}
						// The failed URL moves to the end so the next attempt uses another one;
						// with a single URL, the same one is retried.
						string failedUrl = downUrls[0];
						downUrls.Remove(failedUrl);
						downUrls.Add(failedUrl);
						Thread.Sleep(1000);
					}
					// Reached only when the loop condition fails without a return, as when span is
					// zero or an attempt overshoots span + 1 bytes. It always returns false.
					this.SetLog(string.Format("【{0}】下载错误次数{1}超出最大限制次数{2}。", filePath, errorCount, PublicConfig.MaxDownloadErrorNum));
					if (errorCount % 5 == 0)
					{
						downUrls = this.GetDownUrls();
						this.SetLog("尾次重新获取可用下载地址");
					}
					return false;
				}
			}
		}
		
		/// <summary>
		/// The lock lets exactly one thread do the final step: the one whose report brings
		/// completeThreadNum to maxThreadNum joins the slices and sets isComplete and isExit.
		/// </summary>
		private void DownloadComplete()
		{
			this.SetLog("某一线程下载完成");
			lock (this.completeThreadNum_lock)
			{
				if (++this.completeThreadNum == this.maxThreadNum)
				{
					this.MergeFile(this.savePath, this.downloadTempFiles);
					this.isComplete = true;
					this.isExit = true;
					this.SetLog("所有线程下载完成");
				}
			}
		}
		
		/// <summary>
		/// Concatenates the files in list order into savePath, truncating any existing file, and
		/// deletes each part after copying it. A part that can't be opened is retried every second,
		/// after forced collections, until it opens or the application exits; on exit the remaining
		/// parts are skipped. A failed delete is only logged.
		/// </summary>
		private void MergeFile(string savePath, List<string> fileList)
		{
			Common.NewC.CheckDownloadDir(savePath);
			FileInfo fileInfo = new FileInfo(savePath);
			if (!fileInfo.Directory.Exists)
			{
				fileInfo.Directory.Create();
			}
			Stream stream = new FileStream(savePath, FileMode.Create);
			using (BinaryWriter binaryWriter = new BinaryWriter(stream))
			{
				foreach (string current in fileList)
				{
					while (!PublicVar.IsExit)
					{
						try
						{
							using (FileStream fileStream = new FileStream(current, FileMode.Open))
							{
								using (BinaryReader binaryReader = new BinaryReader(fileStream))
								{
									// Each part is read into memory whole before it is written.
									binaryWriter.Write(binaryReader.ReadBytes((int)fileStream.Length));
									binaryReader.Close();
								}
								fileStream.Close();
							}
							try
							{
								File.Delete(current);
							}
							catch (Exception ex)
							{
								this.SetLog(string.Format("{0}-文件正在释放中{1}，等待1秒后继续", ex.Message.ToString(), current));
							}
							break;
						}
						catch (Exception ex2)
						{
							GC.Collect();
							GC.Collect();
							Thread.Sleep(1000);
							this.SetLog(string.Format("{0}-文件正在被使用中{1}，等待1秒后继续", ex2.Message.ToString(), current));
						}
					}
				}
				binaryWriter.Close();
				this.SetLog(string.Format("{0}-合并文件完成", savePath));
			}
		}
	}
}
