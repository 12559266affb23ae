namespace MyDownloader.Core.Extensions
{
    /// <summary>
    /// Marks the settings an extension reads.
    /// </summary>
    public interface IExtensionParameters
    {
    }
}
