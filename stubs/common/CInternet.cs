// Stand-in for the maker's common library (CInternet), written from this program's calls.
using System.Net.NetworkInformation;

namespace common
{
    public class CInternet
    {
        /// <summary>
        /// 是否有可用的网络连接
        /// </summary>
        public static bool ConnectedToInternet()
        {
            return NetworkInterface.GetIsNetworkAvailable();
        }
    }
}
