namespace Mode
{
    /// <summary>
    /// One download: the part it names and the quality asked for. Saved as JSON in the download
    /// list.
    /// </summary>
    public class JJDownInfo
    {
        public PInfo Pinfo { get; set; } = new PInfo();
        public bool Have1080P { get; set; }
        public bool Is1080P { get; set; }
    }
}
