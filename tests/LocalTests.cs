using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using Common;
using Mode;
using Mode.Bilibili;
using Newtonsoft.Json;
using Xunit;

namespace Tests
{
    [Collection("stand-in")]
    public class LocalTests
    {
        public LocalTests(Stand stand)
        {
        }

        [Fact]
        public void LanguageGivesTextOfTheChosenTable()
        {
            PublicConfig.LanguageDir = Path.Combine(Stand.Dir, "lang");
            Directory.CreateDirectory(PublicConfig.LanguageDir);
            File.WriteAllText(Path.Combine(PublicConfig.LanguageDir, "xx_yy.json"), "{\"Labels\":\"Tags\"}");
            PublicConfig.LanguageSaveFile = Path.Combine(Stand.Dir, "language.txt");
            // PublicConfig.Language is read from this file, so en_us becomes the chosen language.
            File.WriteAllText(PublicConfig.LanguageSaveFile, Langs.En_US);

            Assert.Equal("Save", Language.GetMsg("common.save"));
            Assert.Equal(Langs.En_US, PublicConfig.Language);
            Assert.Equal("标签", Language.GetMsg("Labels")); // not in en_us: the default table's
            Assert.Equal("", Language.GetMsg("no such key"));
            // A table in LanguageDir overrides the built-in text for its language.
            PublicConfig.Language = "xx_yy";
            Assert.Equal("Tags", Language.GetMsg("Labels"));
            // An unknown language falls back to the default table rather than returning "".
            PublicConfig.Language = "no such language";
            Assert.Equal("标签", Language.GetMsg("Labels"));
            PublicConfig.Language = Langs.Ja_JP;
            Assert.NotEqual(Language.GetMsg("target.linux"), Language.GetMsg("target.both"));
            PublicConfig.Language = Langs.Zh_HK;
            Assert.DoesNotContain("無法移除", Language.GetMsg("This action will remove all albums and comments without possibility ."));
            // Reading en_us wrote its table into LanguageDir as en_us.json.
            string written = File.ReadAllText(Path.Combine(PublicConfig.LanguageDir, Langs.En_US + ".json"));
            Assert.Equal("Save", JsonToDictionary.JSONToObject<Dictionary<string, string>>(written)["common.save"]);
        }

        [Fact]
        public void HistoryKeepsHundredNewestAndANewRunStartsFromItsFiles()
        {
            History.DeleteAllHistory();
            History.AddHistory(1, "av", "first");
            History.AddHistory(2, "av", "second");
            // Re-adding av1 replaces its text and moves it to the front. The list is newest first,
            // so the order becomes av1, av2.
            History.AddHistory(1, "av", "first again");
            Assert.Equal(new[] { "av1", "av2" }, PublicVar.HistroyList);
            Assert.Equal("first again", PublicVar.Histroy["av1"]);

            // This adds 110 more entries. The cap of 100 keeps av119 to av20 and drops av1 and
            // av2. Deleting av119 then leaves 99 entries, headed by av118.
            for (int av = 10; av < 120; av++)
                History.AddHistory(av, "av", "x");
            History.DeleteHistory("av119");
            Assert.Equal(99, PublicVar.HistroyList.Count);
            Assert.Equal("av118", PublicVar.HistroyList[0]);
            Assert.False(PublicVar.Histroy.ContainsKey("av1"));

            // A new AppDomain has its own statics, so PublicVar loads from the files as at program
            // start.
            AppDomain run = AppDomain.CreateDomain("new run", null, AppDomain.CurrentDomain.SetupInformation);
            // Statics do not cross domains, so the paths are handed over with SetData.
            run.SetData("paths", new[] { PublicConfig.HistoryPath, PublicConfig.HistoryListPath });
            run.DoCallBack(ReadHistoryInNewRun);
            Assert.Equal(PublicVar.HistroyList, (string[])run.GetData("list"));
            Assert.Equal(99, (int)run.GetData("count"));
            AppDomain.Unload(run);
        }

        private static void ReadHistoryInNewRun()
        {
            string[] paths = (string[])AppDomain.CurrentDomain.GetData("paths");
            PublicConfig.HistoryPath = paths[0];
            PublicConfig.HistoryListPath = paths[1];
            ReportHistory();
        }

        // Apart, so that PublicVar starts only after the paths are set.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ReportHistory()
        {
            AppDomain.CurrentDomain.SetData("list", PublicVar.HistroyList.ToArray());
            AppDomain.CurrentDomain.SetData("count", PublicVar.Histroy.Count);
        }

        private static JJDownInfo Part(int cid, bool is1080P = false)
        {
            return new JJDownInfo { Pinfo = new PInfo { Av = 7, Cid = cid, Page = 1 }, Is1080P = is1080P };
        }

        [Fact]
        public void DownListIsReadBackAndChangedOnlyWhenStarted()
        {
            // This works only if DownListInfo is first touched here, so that its list is read from
            // this file.
            File.WriteAllText(PublicConfig.DownInfoPath, JsonToDictionary.ObjectToJSON(new List<JJDownInfo> { Part(11) }));
            Assert.Equal(11, DownListInfo.DownListInfoList.Single().Pinfo.Cid);

            // While Start is false, Set changes nothing.
            DownListInfo.Set(Part(22));
            Assert.Single(DownListInfo.DownListInfoList);

            DownListInfo.Start = true;
            DownListInfo.Set(Part(22));
            // An entry with an existing Cid replaces it, here with Is1080P set. Deleting an
            // unknown Cid does nothing.
            DownListInfo.Set(Part(11, true));
            DownListInfo.Del(Part(33));
            Assert.Equal(2, DownListInfo.DownListInfoList.Count);
            DownListInfo.Del(Part(22));

            // The file is rewritten on each change, so it holds the final list.
            List<JJDownInfo> saved = JsonToDictionary.JSONToObject<List<JJDownInfo>>(File.ReadAllText(PublicConfig.DownInfoPath));
            Assert.Equal(11, saved.Single().Pinfo.Cid);
            Assert.True(saved[0].Is1080P);
        }

        [Fact]
        public void AesGivesTheTextBackAndEmptyForBrokenInput()
        {
            string secret = Aes.Encrypt_AES("SESSDATA=abc; bili_jct=def");
            Assert.DoesNotContain("SESSDATA", secret);
            Assert.Equal("SESSDATA=abc; bili_jct=def", Aes.Decrypt_AES(secret));
            Assert.Equal("", Aes.Decrypt_AES("short"));
            Assert.Equal("", Aes.Decrypt_AES("this is no base64 text!"));
            // This is 44 Base64 characters, so it passes both the length and Base64 checks. The ""
            // must come from decryption failing.
            Assert.Equal("", Aes.Decrypt_AES(Convert.ToBase64String(new byte[32])));
        }

        [Fact]
        public void VideoViewReadsWithNewtonsoft()
        {
            BiliVideoView view = JsonConvert.DeserializeObject<BiliVideoView>(
                "{\"title\":\"A video\",\"created_at\":\"2020-06-13 08:30:00\",\"list\":{\"1\":{\"page\":1,\"part\":\"P1\",\"cid\":101},\"2\":{\"page\":2,\"part\":\"P2\",\"cid\":102}}}");

            Assert.Equal("A video", view.Title);
            Assert.Equal(new DateTime(2020, 6, 13, 8, 30, 0), view.CreatedAt);
            // The keys of the list object become dictionary keys, so List[2] is the entry under
            // "2". CID is unsigned.
            Assert.Equal(102u, view.List[2].CID);
        }
    }
}
