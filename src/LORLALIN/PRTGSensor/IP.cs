/*
 * Resolves the host's own name through DNS and returns the first IPv4 address in the result as
 * text, or "-" if there is none; Globe uses it to build the listening URL.
 */
using System.Net;
using System.Net.Sockets;

namespace LORLALIN.PRTGSensor
{
    public static class IP
    {
        public static string GetLANv4()
        {
            IPHostEntry host = Dns.GetHostEntry(Dns.GetHostName());

            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == AddressFamily.InterNetwork)
                {
                    return ip.ToString();
                }
            }

            return "-";
        }
    }
}
