/*
 * Bundles a content item's info, its target path, the downloader assigned to it and a track.
 */
using taltarex.Downloader.PluginCommons;

namespace MyDownloader.Core
{
    public class Download
    {
        public IContentInfo Info { get; set; }
        public string TargetPath { get; set; }
        public IContentDownloader Downloader { get; set; }
        public ITrack Track { get; set; }
    }
}
