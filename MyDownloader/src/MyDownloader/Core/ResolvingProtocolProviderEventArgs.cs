using System;

namespace MyDownloader.Core
{
    public class ResolvingProtocolProviderEventArgs : EventArgs
    {
        public ResolvingProtocolProviderEventArgs(IProtocolProvider protocolProvider)
        {
            this.ProtocolProvider = protocolProvider;
        }

        /// <summary>
        /// Handlers may replace the provider, e.g. with one that wraps it.
        /// </summary>
        public IProtocolProvider ProtocolProvider { get; set; }
    }
}
