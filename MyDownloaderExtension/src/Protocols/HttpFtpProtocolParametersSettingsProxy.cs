/*
 * Implements IHttpFtpProtocolParameters by reading and writing the proxy values directly on
 * MyDownloader.App.Settings.Default, so it keeps no state of its own and each read returns the
 * current setting. Every setter wraps its assignment in a try block that discards any exception,
 * so a failed write leaves the earlier value in place and the caller gets no signal. No setter
 * saves the settings; assignments only change the in-memory settings object.
 */
namespace MyDownloader.Extension.Protocols
{
    using MyDownloader.App;
    using System;

    internal class HttpFtpProtocolParametersSettingsProxy : IHttpFtpProtocolParameters
    {
        public string ProxyAddress
        {
            get
            {
                return global::MyDownloader.App.Settings.Default.ProxyAddress;
            }
            set
            {
                // Any exception from the settings object is dropped; a later read then returns the
                // previous address.
                try
                {
                    global::MyDownloader.App.Settings.Default.ProxyAddress = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public string ProxyDomain
        {
            get
            {
                return global::MyDownloader.App.Settings.Default.ProxyDomain;
            }
            set
            {
                try
                {
                    global::MyDownloader.App.Settings.Default.ProxyDomain = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public string ProxyPassword
        {
            get
            {
                return global::MyDownloader.App.Settings.Default.ProxyPassword;
            }
            set
            {
                try
                {
                    global::MyDownloader.App.Settings.Default.ProxyPassword = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public int ProxyPort
        {
            get
            {
                return global::MyDownloader.App.Settings.Default.ProxyPort;
            }
            set
            {
                try
                {
                    // Any int, including zero or negative, is passed through; no port range is
                    // checked here.
                    global::MyDownloader.App.Settings.Default.ProxyPort = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public string ProxyUserName
        {
            get
            {
                return global::MyDownloader.App.Settings.Default.ProxyUserName;
            }
            set
            {
                try
                {
                    global::MyDownloader.App.Settings.Default.ProxyUserName = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public bool UseProxy
        {
            get
            {
                return global::MyDownloader.App.Settings.Default.UseProxy;
            }
            set
            {
                try
                {
                    global::MyDownloader.App.Settings.Default.UseProxy = value;
                }
                catch (Exception)
                {
                }
            }
        }

        public bool ProxyByPassOnLocal
        {
            get
            {
                return Settings.Default.ProxyByPassOnLocal;
            }
            set
            {
                try
                {
                    // Uses the unqualified Settings name, unlike the other properties, which spell
                    // out the global path.
                    Settings.Default.ProxyByPassOnLocal=value;
                }
                catch (Exception)
                { 
                }
            }
        }
    }
}
