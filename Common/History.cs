/*
 * Keeps a recent-history map from type-plus-id keys to values, together with a list of those keys
 * ordered newest first, and writes both to disk after every change. The dictionary and the list
 * are changed in pairs so that they name the same keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Common
{
    public static class History
    {
        public static void AddHistory(int Av, string Type, string Value)
        {
            try
            {
                // For example, Type "x" with Av 12 gives the key "x12".
                string Key = string.Format("{0}{1}", Type, Av);
                if (!PublicVar.Histroy.ContainsKey(Key))
                    PublicVar.Histroy.Add(Key, Value);
                else
                    PublicVar.Histroy[Key] = Value;

                while(PublicVar.HistroyList.Remove(Key)) { };
                // Removing every copy before inserting at the front moves a repeated key to the
                // newest position without leaving duplicates.
                PublicVar.HistroyList.Insert(0, Key);

                if (PublicVar.HistroyList.Contains(Value))
                    PublicVar.HistroyList.Remove(Value);

                // Only the oldest entry, at the end, is dropped per call, which holds the list at
                // 100 once it reaches that size.
                if(PublicVar.HistroyList.Count > 100)
                {
                    string deleteKey = PublicVar.HistroyList[PublicVar.HistroyList.Count - 1];
                    PublicVar.Histroy.Remove(deleteKey);
                    PublicVar.HistroyList.Remove(deleteKey);
                }
                SaveHistory();
            }
            catch { }
        }
        public static void DeleteAllHistory()
        {
            PublicVar.Histroy.Clear();
            PublicVar.HistroyList.Clear();
            SaveHistory();
        }

        public static void DeleteHistory(string Key)
        {
            PublicVar.Histroy.Remove(Key);
            PublicVar.HistroyList.Remove(Key);
            SaveHistory();
        }

        public static void SaveHistory()
        {
            try
            {
                string json = JsonToDictionary.ObjectToJSON(PublicVar.Histroy);
                System.IO.File.WriteAllText(PublicConfig.HistoryPath, json, Encoding.UTF8);

                json = JsonToDictionary.ObjectToJSON(PublicVar.HistroyList);
                System.IO.File.WriteAllText(PublicConfig.HistoryListPath, json, Encoding.UTF8);
            }
            catch { }
        }
    }
}
