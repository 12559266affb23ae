using System.IO;
using MyDownloader.Core;

namespace MyDownloader.Extension.SpeedLimit
{
    internal class ProtocolProviderProxy : IProtocolProvider
    {
        private IProtocolProvider provider;
        private SpeedLimitExtension speedLimit;

        public ProtocolProviderProxy(IProtocolProvider provider, SpeedLimitExtension speedLimit)
        {
            this.provider = provider;
            this.speedLimit = speedLimit;
        }

        public RemoteFileInfo GetFileInfo(ResourceLocation rl)
        {
            return this.provider.GetFileInfo(rl);
        }

        public Stream CreateStream(ResourceLocation rl, long initialPosition, long endPosition)
        {
            return new LimitedRateStreamProxy(this.provider.CreateStream(rl, initialPosition, endPosition), this.speedLimit);
        }
    }
}
