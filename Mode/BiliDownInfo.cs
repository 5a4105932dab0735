using System.Collections.Generic;

namespace Mode
{
    /// <summary>
    /// The addresses that the play-URL API gives: one entry a file of the video, each with its
    /// address first and then its backups.
    /// </summary>
    public class BiliDownInfo
    {
        public List<BiliDurl> Durls { get; set; } = new List<BiliDurl>();
    }

    public class BiliDurl
    {
        public List<string> Urls { get; set; } = new List<string>();
    }
}
