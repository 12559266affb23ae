/*
 * Contract for turning a download description into the downloader that will handle it.
 */
using taltarex.Downloader.PluginCommons;
using taltarex.Downloader.ContentSearch;

namespace MyDownloader.Core
{
    public interface IDownloaderFactory
    {
        IContentDownloader Create(Download downloadInfo);
    }
}
