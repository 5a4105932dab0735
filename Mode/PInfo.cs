namespace Mode
{
    /// <summary>
    /// Names one part of a video: the video's av number, the part's cid and its page.
    /// </summary>
    public class PInfo
    {
        public int Av { get; set; }
        public int Cid { get; set; }
        public double Page { get; set; }
    }
}
