/*
 * Looks up interface strings by key in per-language tables. It starts from built-in tables and, on
 * the first lookup, overlays any JSON files found in the language folder, then writes every table
 * back out. Lookups fall back from the current language to the one named by the language app
 * setting, or to Langs.Default when that setting is absent. Any failure yields an empty string.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Text;

namespace Common
{
    public static class Language
    {
        private static Dictionary<string, string> Default = lang.Zh_cn.Default;
        private static Dictionary<string, string> En_us = lang.En_us.Default;
        private static Dictionary<string, string> Zh_hk = lang.Zh_hk.Default;
        private static Dictionary<string, string> Ja_jp = lang.Ja_jp.Default;
        private static Dictionary<string, string> Zh_tw = lang.Zh_tw.Default;

        /// <summary>
        /// Langs.Zh_CN and Langs.Default map to the same built-in table, so falling back to
        /// Langs.Default gives that table's text.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> language =
            new Dictionary<string, Dictionary<string, string>>()
            {
                { Langs.Zh_CN, Default },
                { Langs.Zh_HK, Zh_hk },
                { Langs.Zh_TW, Zh_tw },
                { Langs.En_US, En_us },
                { Langs.Ja_JP, Ja_jp },
                { Langs.Default, Default }
            };

        private static bool first = true;

        public static string GetMsg(string Key)
        {
            try
            {
                // Init runs once, on the first lookup, before PublicConfig.Language is read, since
                // Init may replace that value from the saved file.
                if (first)
                    Init();

                if (!language.ContainsKey(PublicConfig.Language))
                    return language[ConfigurationManager.AppSettings["language"] ?? Langs.Default][Key].Replace("\\n", "\n");
                else
                {
                    if (language[PublicConfig.Language].ContainsKey(Key))
                        return language[PublicConfig.Language][Key].Replace("\\n", "\n");
                    else
                        return language[ConfigurationManager.AppSettings["language"] ?? Langs.Default][Key].Replace("\\n", "\n");
                }
            }
            catch { }
            return "";
        }

        private static void Init()
        {
            try
            {
                // Cleared before any file work, so a failure inside Init is not retried on later
                // lookups.
                first = false;
                if (System.IO.File.Exists(PublicConfig.LanguageSaveFile))
                {
                    PublicConfig.Language = System.IO.File.ReadAllText(PublicConfig.LanguageSaveFile, Encoding.UTF8);
                }

                // 加载语言文件，并写出各语言文件
                System.IO.DirectoryInfo langDir = new System.IO.DirectoryInfo(PublicConfig.LanguageDir);
                // A new folder is only created here; tables are written out on the next start,
                // when the folder exists.
                if (!langDir.Exists)
                    langDir.Create();
                else
                {
                    foreach (var item in langDir.GetFiles())
                    {
                        if (item.Extension.ToLower() != ".json") continue;
                        try
                        {
                            // The lower-cased file name without its extension is the table key:
                            // "EN-US.json" becomes "en-us" and replaces or adds that table.
                            string lang = item.Name.Replace(item.Extension, "").ToLower();
                            string jsonValue = System.IO.File.ReadAllText(item.FullName, Encoding.UTF8);
                            if (language.ContainsKey(lang))
                                language[lang] = JsonToDictionary.JSONToObject<Dictionary<string, string>>(jsonValue);
                            else
                                language.Add(lang, JsonToDictionary.JSONToObject<Dictionary<string, string>>(jsonValue));
                        }
                        catch { }
                    }
                    foreach (var item in language.Keys)
                    {
                        // The Default entry is skipped so that only named languages get files.
                        if (item == Langs.Default) continue;
                        string json = JsonToDictionary.ObjectToJSON(language[item]);
                        json = json.Replace("\",\"", "\",\n\"");//坑爹的unicode不换行
                        System.IO.File.WriteAllText(string.Format("{0}\\{1}.json", PublicConfig.LanguageDir, item), json, Encoding.UTF8);
                    }
                }

            }
            catch { }
        }
    }
}
