// Stand-in for the maker's common library (ComputerInfoMgr), written from this program's calls.
using System.Net;
using System.Net.Sockets;

namespace common
{
    public class ComputerInfoMgr
    {
        /// <summary>
        /// 本机的第一个 IPv4 地址；没有时为空
        /// </summary>
        public string GetIpAddress()
        {
            foreach (IPAddress address in Dns.GetHostAddresses(Dns.GetHostName()))
            {
                if (address.AddressFamily == AddressFamily.InterNetwork)
                {
                    return address.ToString();
                }
            }
            return "";
        }
    }
}
