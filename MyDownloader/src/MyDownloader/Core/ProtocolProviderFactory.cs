using System;

namespace MyDownloader.Core
{
    public static class ProtocolProviderFactory
    {
        public static event EventHandler<ResolvingProtocolProviderEventArgs> ResolvingProtocolProvider;

        /// <summary>
        /// Saved names carry the assembly of the old extension library; the providers are compiled
        /// into this program, so only the type's full name before the first comma is looked up.
        /// </summary>
        public static IProtocolProvider CreateProvider(string typeName)
        {
            string fullName = typeName.Split(',')[0].Trim();
            Type type = typeof(ProtocolProviderFactory).Assembly.GetType(fullName, true);
            ResolvingProtocolProviderEventArgs e = new ResolvingProtocolProviderEventArgs((IProtocolProvider)Activator.CreateInstance(type));
            EventHandler<ResolvingProtocolProviderEventArgs> handler = ResolvingProtocolProvider;
            if (handler != null)
            {
                handler(null, e);
            }
            return e.ProtocolProvider;
        }
    }
}
