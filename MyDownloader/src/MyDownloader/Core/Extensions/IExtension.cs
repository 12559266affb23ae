namespace MyDownloader.Core.Extensions
{
    public interface IExtension
    {
        string Name { get; }

        /// <summary>
        /// Null when the extension has no settings page.
        /// </summary>
        IUIExtension UIExtension { get; }
    }
}
