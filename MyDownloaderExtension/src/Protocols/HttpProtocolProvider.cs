namespace MyDownloader.Extension.Protocols
{
    using System.IO;
    using System.Net;
    using MyDownloader.Core;

    /// <summary>
    /// Reads http URLs for the engine, through the proxy set in IHttpFtpProtocolParameters.
    /// </summary>
    public class HttpProtocolProvider : IProtocolProvider
    {
        private IHttpFtpProtocolParameters parameters;

        public HttpProtocolProvider()
            : this(new HttpFtpProtocolParametersSettingsProxy())
        {
        }

        public HttpProtocolProvider(IHttpFtpProtocolParameters parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Asks for the whole file as a range: a 206 answer shows that the server accepts ranges.
        /// </summary>
        public RemoteFileInfo GetFileInfo(ResourceLocation rl)
        {
            HttpWebRequest request = this.CreateRequest(rl);
            request.AddRange(0L);
            request.KeepAlive = false;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                RemoteFileInfo info = new RemoteFileInfo();
                info.AcceptRanges = response.StatusCode == HttpStatusCode.PartialContent;
                info.FileSize = response.ContentLength;
                info.MimeType = response.ContentType;
                info.LastModified = response.LastModified;
                return info;
            }
        }

        public Stream CreateStream(ResourceLocation rl, long initialPosition, long endPosition)
        {
            HttpWebRequest request = this.CreateRequest(rl);
            request.AddRange(initialPosition, endPosition - 1);
            return request.GetResponse().GetResponseStream();
        }

        private HttpWebRequest CreateRequest(ResourceLocation rl)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(rl.URL);
            // 每个分段一个连接
            request.ServicePoint.ConnectionLimit = int.MaxValue;
            if (rl.Authenticate)
            {
                request.Credentials = new NetworkCredential(rl.Login, rl.Password);
            }
            if (this.parameters.UseProxy)
            {
                WebProxy proxy = new WebProxy(this.parameters.ProxyAddress, this.parameters.ProxyPort);
                proxy.BypassProxyOnLocal = this.parameters.ProxyByPassOnLocal;
                if (!string.IsNullOrEmpty(this.parameters.ProxyUserName))
                {
                    proxy.Credentials = new NetworkCredential(this.parameters.ProxyUserName, this.parameters.ProxyPassword, this.parameters.ProxyDomain);
                }
                request.Proxy = proxy;
            }
            return request;
        }
    }
}
