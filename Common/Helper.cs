/*
 * Downloads comment XML for a numeric id, saves it as UTF-8 and then runs an external converter on
 * the saved file.
 */
namespace Common
{
    public static class Helper
    {
        public static bool DownloadXmlFile(string saveFilePath, int cid)
        {
            try
            {
                string url = string.Format("{0}comment.bilibili.com/{1}.xml", PublicConfig.HttpProt, cid);
                string XMLvalue = NewC.GET_HTTP(url, "", false);
                System.IO.File.WriteAllText(saveFilePath, XMLvalue, System.Text.Encoding.UTF8);
                // GetAss swallows its own errors, so true only means the download and the file
                // write succeeded, not the conversion.
                GetAss(saveFilePath);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static void GetAss(string XmlPath)
        {
            try
            {
                System.Diagnostics.Process DmProc = new System.Diagnostics.Process();
                DmProc.StartInfo.FileName = PublicConfig.Danmu2AssFilePath;
                // The first quoted argument is the XML path and the second is an empty quoted
                // string; the remaining options go to the converter unchanged.
                DmProc.StartInfo.Arguments = string.Format("\"{0}\" \"\" -s 1280x720 -f Microsoft YaHei,20,&H00FFFFFF,&H00000000,&H00000000,1 -r 12 -a 0.8 -d 15 -fs 1 -ds 15 -dm 1 -p 40", XmlPath);
                DmProc.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                DmProc.Start();
                // Blocks until the converter exits, so DownloadXmlFile returns only after the
                // converter finishes.
                DmProc.WaitForExit();
                DmProc.Close();
            }
            catch { }
        }

    }
}
