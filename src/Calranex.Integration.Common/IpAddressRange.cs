using System;
using System.Collections.Generic;
using System.Linq;

namespace Calranex.Integration.Common
{
    /// <summary>
    /// The host addresses that an address specification covers, in the forms of <see cref="IpAddressType"/>:
    /// "first-last" within one /24 network, "first-lastOctet", "network-mask", a comma list of addresses and ranges,
    /// or one address.
    /// </summary>
    public class IpAddressRange
    {
        /// <summary>
        /// Each pair is an inclusive first..last in host order. AddRange keeps a pair inside one
        /// /24, but the SubnetMask case adds its pair directly and can span more.
        /// </summary>
        private readonly List<KeyValuePair<uint, uint>> _ranges = new List<KeyValuePair<uint, uint>>();

        public IpAddressRange(IpAddressType type, string spec)
        {
            // Spaces are removed before splitting. IpAddressRange uses only the first two dash
            // parts, and a spec with no dash throws IndexOutOfRangeException.
            string[] parts = spec.Replace(" ", "").Split('-');
            switch (type)
            {
                case IpAddressType.IpAddressRange:
                    AddRange(IpHelpers.ParseIp(parts[0]), IpHelpers.ParseIp(parts[1]));
                    break;
                case IpAddressType.LastDigitRange:
                    uint first = IpHelpers.ParseIp(parts[0]);
                    AddRange(first, (first & 0xFFFFFF00) | uint.Parse(parts[parts.Length - 1]));
                    break;
                case IpAddressType.SubnetMask:
                    uint mask = IpHelpers.ParseIp(parts[1]);
                    uint network = IpHelpers.ParseIp(parts[0]) & mask;
                    uint broadcast = network | ~mask;
                    if (broadcast - network > 1)
                    {
                        // This pair bypasses the /24 check, so a /16 mask yields 65534 hosts.
                        _ranges.Add(new KeyValuePair<uint, uint>(network + 1, broadcast - 1));
                    }
                    break;
                case IpAddressType.MultiIpAddressRange:
                    foreach (string item in spec.Replace(" ", "").Split(','))
                    {
                        string[] range = item.Split('-');
                        // A single address in the list becomes a one-host range, because range[0]
                        // and range[Length-1] are the same.
                        AddRange(IpHelpers.ParseIp(range[0]), IpHelpers.ParseIp(range[range.Length - 1]));
                    }
                    break;
                default:
                    // SingleAddress, NetworkPrefix, None and any other value are all read as one
                    // address.
                    AddRange(IpHelpers.ParseIp(parts[0]), IpHelpers.ParseIp(parts[0]));
                    break;
            }
        }

        /// <summary>
        /// Number of host addresses covered.
        /// </summary>
        public long NumberOfHosts
        {
            get { return _ranges.Sum(r => (long)r.Value - r.Key + 1); }
        }

        /// <summary>
        /// The host addresses covered, in dotted form.
        /// </summary>
        public IEnumerable<string> Hosts
        {
            get
            {
                foreach (KeyValuePair<uint, uint> range in _ranges)
                {
                    for (ulong ip = range.Key; ip <= range.Value; ip++)
                    {
                        yield return IpHelpers.ToIpString((uint)ip);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a range when it runs upwards within one /24 network.
        /// </summary>
        private void AddRange(uint first, uint last)
        {
            // Reversed ranges and ranges that cross a /24 are dropped silently, which leaves
            // NumberOfHosts at 0. Callers treat 0 as an error.
            if (first <= last && (first & 0xFFFFFF00) == (last & 0xFFFFFF00))
            {
                _ranges.Add(new KeyValuePair<uint, uint>(first, last));
            }
        }
    }

    /// <summary>
    /// Compares dotted IPv4 addresses.
    /// </summary>
    public static class CompareIPs
    {
        public static bool IsLessOrEqual(string firstIp, string secondIp)
        {
            return IpHelpers.ParseIp(firstIp) <= IpHelpers.ParseIp(secondIp);
        }
    }

    /// <summary>
    /// Converts dotted IPv4 addresses to and from numbers in network order.
    /// </summary>
    public static class IpHelpers
    {
        public static uint ParseIp(string ipAddress)
        {
            // byte.Parse throws on an octet above 255 or one that is not numeric. Only the whole
            // string is trimmed, not each octet.
            byte[] octets = ipAddress.Trim().Split('.').Select(byte.Parse).ToArray();
            if (octets.Length != 4)
            {
                throw new FormatException(ipAddress);
            }
            return (uint)(octets[0] << 24 | octets[1] << 16 | octets[2] << 8 | octets[3]);
        }

        public static string ToIpString(uint ipAddress)
        {
            return string.Format("{0}.{1}.{2}.{3}", ipAddress >> 24, (ipAddress >> 16) & 0xFF, (ipAddress >> 8) & 0xFF, ipAddress & 0xFF);
        }
    }
}
