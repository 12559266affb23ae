/*
 * Builds a downloader for a download by looking up a creator function keyed by the content's
 * provider id and calling it with the whole download.
 */
using System;
using System.Collections.Generic;
using taltarex.Downloader.PluginCommons;

namespace MyDownloader.Core
{
    public class DownloaderFactory : IDownloaderFactory
    {
        private Dictionary<string, Func<Download, IContentDownloader>> _creators;

        public DownloaderFactory(Dictionary<string, Func<Download, IContentDownloader>> creators)
        {
            // The dictionary is held by reference, so later changes made by the caller affect
            // lookups.
            _creators = creators;
        }

        public IContentDownloader Create(Download downloadInfo)
        {
            Func<Download, IContentDownloader> creator;
            // A provider id with no registered creator throws rather than returning null.
            if (_creators.TryGetValue(downloadInfo.Info.ProviderId, out creator))
                return creator(downloadInfo);
            throw new Exception("Unexpected provider id : " + downloadInfo.Info.ProviderId);
        }
    }
}
