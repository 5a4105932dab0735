using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;

namespace Common
{
    /// <summary>
    /// State shared by all parts while the program runs.
    /// </summary>
    public static class PublicVar
    {
        public static bool IsExit = false;

        /// <summary>
        /// Bytes that all downloads have written in the current second while NewMaxSpeed caps them;
        /// the timer below clears it once a second.
        /// </summary>
        public static long DownLength = 0;

        private static readonly Timer DownLengthTimer = new Timer(state => { if (!IsExit) DownLength = 0; }, null, 1000, 1000);

        /// <summary>History, by key, as History.SaveHistory writes it.</summary>
        public static Dictionary<string, string> Histroy = Load<Dictionary<string, string>>(PublicConfig.HistoryPath);

        /// <summary>History keys, newest first.</summary>
        public static List<string> HistroyList = Load<List<string>>(PublicConfig.HistoryListPath);

        private static T Load<T>(string path) where T : class, new()
        {
            try
            {
                if (File.Exists(path))
                    return JsonToDictionary.JSONToObject<T>(File.ReadAllText(path, Encoding.UTF8)) ?? new T();
            }
            catch { }
            return new T();
        }
    }
}
