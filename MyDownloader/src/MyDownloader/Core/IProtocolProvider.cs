using System.IO;

namespace MyDownloader.Core
{
    /// <summary>
    /// Reads a remote file for the engine; ResourceLocation.ProtocolProviderType names the one to use.
    /// </summary>
    public interface IProtocolProvider
    {
        RemoteFileInfo GetFileInfo(ResourceLocation rl);

        /// <summary>
        /// The bytes from initialPosition up to endPosition (exclusive).
        /// </summary>
        Stream CreateStream(ResourceLocation rl, long initialPosition, long endPosition);
    }
}
