/*
 * Exposes the program's proxy settings as static read-only properties for callers outside the
 * protocol providers. Each property reads through to one HttpFtpProtocolParametersSettingsProxy
 * instance, which is shared by all callers; nothing here caches or changes the values.
 */
using MyDownloader.Extension.Protocols;

namespace MyDownloader.Core
{
    /// <summary>
    /// The proxy options of the program's settings, for requests made outside the protocol providers.
    /// </summary>
    public static class ProxyManager
    {
        /// <summary>
        /// Created once by the static initializer, and no member replaces it.
        /// </summary>
        private static IHttpFtpProtocolParameters parameters = new HttpFtpProtocolParametersSettingsProxy();

        public static bool UseProxy
        {
            get { return parameters.UseProxy; }
        }

        public static string ProxyAddress
        {
            get { return parameters.ProxyAddress; }
        }

        public static int ProxyPort
        {
            get { return parameters.ProxyPort; }
        }

        public static bool ProxyByPassOnLocal
        {
            get { return parameters.ProxyByPassOnLocal; }
        }

        public static string ProxyUserName
        {
            get { return parameters.ProxyUserName; }
        }

        public static string ProxyPassword
        {
            get { return parameters.ProxyPassword; }
        }

        public static string ProxyDomain
        {
            get { return parameters.ProxyDomain; }
        }
    }
}
