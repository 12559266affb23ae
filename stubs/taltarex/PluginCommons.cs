// Stand-in for the outside plug-in framework taltarex, written from 002's calls.
namespace taltarex.Downloader.PluginCommons
{
    public interface IContentInfo
    {
        string ProviderId { get; }
    }

    public interface IContentDownloader
    {
    }

    public interface ITrack
    {
    }
}

namespace taltarex.Downloader.ContentSearch
{
}

namespace taltarex.Tools
{
    public delegate void GenericEventHandler<T>(object sender, T e);
}
