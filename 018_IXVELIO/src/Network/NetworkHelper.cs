/*
 * Lazily yields the DNS server addresses of each network interface whose status is Up; nothing is
 * queried until the caller enumerates, and an address shared by several interfaces is yielded once
 * per interface.
 */
using System.Collections.Generic;

using System.Net;
using System.Net.NetworkInformation;

namespace IXVELIO.Network
{
    public class NetworkHelper
    {
        public static IEnumerable<IPAddress> GetDNSServersForCurrentMachine()
        {
            var interfaces = NetworkInterface.GetAllNetworkInterfaces();

            foreach (var networkInterface in interfaces)
            {
                if (networkInterface.OperationalStatus == OperationalStatus.Up)
                {
                    var ipProperties = networkInterface.GetIPProperties();
                    var dnsAddresses = ipProperties.DnsAddresses;

                    foreach (var dns in dnsAddresses)
                        yield return dns;
                }
            }
        }
    }
}
