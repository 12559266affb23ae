using System;
using System.Threading;
using MyDownloader.Core;
using MyDownloader.Core.Extensions;

namespace MyDownloader.Extension.SpeedLimit
{
    /// <summary>
    /// Holds the engine's total download rate to MaxRate while Enabled: every protocol provider the
    /// engine resolves is wrapped, and a read waits while all bytes read since the count began run
    /// ahead of MaxRate.
    /// </summary>
    public class SpeedLimitExtension : IExtension
    {
        private readonly object sync = new object();
        private ISpeedLimitParameters parameters;
        private DateTime countStart = DateTime.Now;
        private long countedBytes;

        public SpeedLimitExtension()
            : this(new SpeedLimitParametersSettingsProxy())
        {
        }

        public SpeedLimitExtension(ISpeedLimitParameters parameters)
        {
            this.parameters = parameters;
            ProtocolProviderFactory.ResolvingProtocolProvider += this.ProtocolProviderFactory_ResolvingProtocolProvider;
        }

        public string Name
        {
            get { return "限速"; }
        }

        public IUIExtension UIExtension
        {
            get { return new SpeedLimitUIExtension(this.parameters); }
        }

        private void ProtocolProviderFactory_ResolvingProtocolProvider(object sender, ResolvingProtocolProviderEventArgs e)
        {
            e.ProtocolProvider = new ProtocolProviderProxy(e.ProtocolProvider, this);
        }

        internal void WaitForRate(int bytesRead)
        {
            if (!this.parameters.Enabled)
            {
                return;
            }
            double maxRate = this.parameters.MaxRate;
            double wait;
            lock (this.sync)
            {
                DateTime now = DateTime.Now;
                // A count more than a second behind the limit starts again, so idle time buys no burst.
                if ((now - this.countStart).TotalSeconds - this.countedBytes / maxRate > 1)
                {
                    this.countStart = now;
                    this.countedBytes = 0;
                }
                this.countedBytes += bytesRead;
                wait = this.countedBytes / maxRate - (now - this.countStart).TotalSeconds;
            }
            if (wait > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }
    }
}
