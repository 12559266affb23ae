namespace MyDownloader.Core
{
    /// <summary>
    /// One byte range of the remote file: from InitialStartPosition to EndPosition (exclusive);
    /// StartPosition is where the next byte goes.
    /// </summary>
    public class Segment
    {
        public int Index { get; set; }

        public long InitialStartPosition { get; set; }

        public long StartPosition { get; set; }

        public long EndPosition { get; set; }
    }
}
