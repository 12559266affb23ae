namespace MyDownloader.Core
{
    public enum DownloaderState
    {
        /// <summary>
        /// Added without remote file information or segments.
        /// </summary>
        NeedToPrepare,
        /// <summary>
        /// Has remote file information and segments, not running.
        /// </summary>
        Prepared,
        /// <summary>
        /// Set by callers before a fresh Start.
        /// </summary>
        Ready,
        Working,
        Pausing,
        Paused,
        /// <summary>
        /// Every segment has reached its end.
        /// </summary>
        Stopped,
        Error
    }
}
