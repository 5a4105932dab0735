namespace Common
{
    /// <summary>
    /// The keys of Language's tables, lower-case like the names of the files in LanguageDir.
    /// </summary>
    public static class Langs
    {
        public const string Zh_CN = "zh_cn";
        public const string Zh_HK = "zh_hk";
        public const string Zh_TW = "zh_tw";
        public const string En_US = "en_us";
        public const string Ja_JP = "ja_jp";
        public const string Default = "default";
    }
}
