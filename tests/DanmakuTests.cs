using System.IO;
using System.Linq;
using System.Xml.Linq;
using Common;
using Xunit;

namespace Tests
{
    [Collection("stand-in")]
    public class DanmakuTests
    {
        public DanmakuTests(Stand stand)
        {
        }

        [Fact]
        public void SavesXmlAndAss()
        {
            string xmlPath = Path.Combine(Stand.Dir, "41.xml");

            // Besides the XML, this writes a same-named .ass file beside it, using the script at
            // Danmu2AssFilePath.
            Assert.True(Helper.DownloadXmlFile(xmlPath, 41));

            int comments = XDocument.Load(xmlPath).Root.Elements("d").Count();
            Assert.Equal(4, comments);
            string[] ass = File.ReadAllLines(Path.Combine(Stand.Dir, "41.ass"));
            Assert.Contains("[Events]", ass);
            // Each d element must become exactly one Dialogue line.
            Assert.Equal(comments, ass.Count(line => line.StartsWith("Dialogue:")));
        }

        [Fact]
        public void ServerThatDoesNotAnswerGivesFalse()
        {
            string service = PublicConfig.HttpProt;
            // Nothing listens on port 1, so the request fails. PublicConfig is static and shared,
            // so the address is restored in finally.
            PublicConfig.HttpProt = "http://127.0.0.1:1/";
            try
            {
                Assert.False(Helper.DownloadXmlFile(Path.Combine(Stand.Dir, "none.xml"), 41));
            }
            finally
            {
                PublicConfig.HttpProt = service;
            }
        }
    }
}
