/*
 * Declares the proxy settings for HTTP and FTP downloads: address, port, credentials, domain, an
 * enable flag and a local-bypass flag.
 */
namespace MyDownloader.Extension.Protocols
{
	public interface IHttpFtpProtocolParameters
	{
		//authentication
		string ProxyAddress { get; set; }
		string ProxyUserName { get; set; }
		string ProxyPassword { get; set; }
		string ProxyDomain { get; set; }

		bool UseProxy { get; set; }
		bool ProxyByPassOnLocal { get; set; }
		int ProxyPort { get; set; }
	}

}
