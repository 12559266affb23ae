namespace MyDownloader.Core
{
    public class ResourceLocation
    {
        public string URL { get; set; }

        public bool Authenticate { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Type name of the IProtocolProvider that fetches this URL, e.g.
        /// "MyDownloader.Extension.Protocols.HttpProtocolProvider, MyDownloader.Extension".
        /// </summary>
        public string ProtocolProviderType { get; set; }

        public override string ToString()
        {
            return this.URL;
        }
    }
}
