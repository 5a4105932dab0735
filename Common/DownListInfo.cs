/*
 * Keeps the list of download records in memory and mirrors it to a UTF-8 JSON file at
 * PublicConfig.DownInfoPath. Reading DownListInfoList loads the file while the list is empty. Set
 * and Del change the list under a lock and rewrite the whole file, but only once Start is true.
 * Records are matched by the JSON form of their Pinfo.
 */
using System.Collections.Generic;
using System.Text;
using Mode;
using System.IO;

namespace Common
{
    public static class DownListInfo
    {
        /// <summary>
        /// Until this is true, Set and Del return without changing anything.
        /// </summary>
        public static bool Start = false;
        private static readonly object locker = new object();
        private static List<JJDownInfo> _DownListInfo = new List<JJDownInfo>();
        /// <summary>
        /// Set and Del use the field directly, so this getter is what loads the file, and a list
        /// that has become empty is loaded again on the next read. The getter takes no lock and
        /// returns the live list.
        /// </summary>
        public static List<Mode.JJDownInfo> DownListInfoList
        {
            get
            {
                if (_DownListInfo.Count == 0)
                {
                    Init();
                }
                return _DownListInfo;
            }
        }

        /// <summary>
        /// A missing file leaves the list as it is, a null parse result becomes an empty list, and
        /// read or parse errors are ignored.
        /// </summary>
        private static void Init()
        {
            try
            {
                if (File.Exists(PublicConfig.DownInfoPath))
                {
                    _DownListInfo = JsonToDictionary.JSONToObject<List<JJDownInfo>>(File.ReadAllText(PublicConfig.DownInfoPath, Encoding.UTF8));
                    if (_DownListInfo == null) _DownListInfo = new List<JJDownInfo>();
                }
            }
            catch
            {

            }
        }

        public static void Set(Mode.JJDownInfo Info)
        {
            if (Start)
            {
                lock (locker)
                {
                    // Two records match when their Pinfo serializes to identical JSON. The first
                    // match is replaced; with no match, the record is appended.
                    int _index = _DownListInfo.FindIndex(d => JsonToDictionary.ObjectToJSON(d.Pinfo) == JsonToDictionary.ObjectToJSON(Info.Pinfo));
                    if (_index >= 0)
                    {
                        _DownListInfo[_index] = Info;
                    }
                    else
                    {
                        _DownListInfo.Add(Info);
                    }
                    // Saving happens inside the lock, so a concurrent Set cannot change the list
                    // while it is being serialized. Any failure is dropped by Save.
                    Save();
                }
            }
        }

        public static void Del(Mode.JJDownInfo Info)
        {
            if (Start)
            {
                try
                {
                    lock (locker)
                    {
                        int _index = _DownListInfo.FindIndex(d => JsonToDictionary.ObjectToJSON(d.Pinfo) == JsonToDictionary.ObjectToJSON(Info.Pinfo));
                        if (_index >= 0)
                        {
                            // Only the first match is removed, and the file is rewritten only when
                            // something was removed.
                            _DownListInfo.RemoveAt(_index);
                            Save();
                        }
                    }
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Serializes the whole list and overwrites the file; both callers hold the lock.
        /// </summary>
        static void Save()
        {
            try
            {
                string json = JsonToDictionary.ObjectToJSON(_DownListInfo);
                File.WriteAllText(PublicConfig.DownInfoPath, json, Encoding.UTF8);
            }
            catch { }
        }

    }
}
