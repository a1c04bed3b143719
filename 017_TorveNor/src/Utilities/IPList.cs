using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace TorveNor.Utilities
{
    /// <summary>
    /// A list of IPv4 addresses: single addresses, networks given by an address and a mask
    /// ("192.168.1.0" and "255.255.255.0", or "24" bits) and ranges of addresses. CheckNumber tells
    /// whether an address is on the list. Entries that are not IPv4 addresses are left out.
    /// </summary>
    public class IPList
    {
        private readonly List<KeyValuePair<uint, uint>> ranges = new List<KeyValuePair<uint, uint>>();
        private readonly object sync = new object();

        public int Count
        {
            get
            {
                lock (sync)
                {
                    return ranges.Count;
                }
            }
        }

        public void Clear()
        {
            lock (sync)
            {
                ranges.Clear();
            }
        }

        public void Add(string ipNumber)
        {
            uint address;
            if (TryParse(ipNumber, out address))
                AddRange(address, address);
        }

        /// <summary>
        /// Adds the network of the address under the mask, given dotted ("255.255.0.0") or as a
        /// number of bits ("16").
        /// </summary>
        public void Add(string ipNumber, string mask)
        {
            uint address;
            uint maskBits;
            if (!TryParse(ipNumber, out address) || !TryParseMask(mask, out maskBits))
                return;

            uint first = address & maskBits;
            AddRange(first, first | ~maskBits);
        }

        /// <summary>
        /// Adds every address from the first to the last, whichever order they are given in.
        /// </summary>
        public void AddRange(string fromIpNumber, string toIpNumber)
        {
            uint from;
            uint to;
            if (TryParse(fromIpNumber, out from) && TryParse(toIpNumber, out to))
                AddRange(Math.Min(from, to), Math.Max(from, to));
        }

        public bool CheckNumber(string ipNumber)
        {
            uint address;
            if (!TryParse(ipNumber, out address))
                return false;

            lock (sync)
            {
                foreach (KeyValuePair<uint, uint> range in ranges)
                {
                    if (address >= range.Key && address <= range.Value)
                        return true;
                }
            }
            return false;
        }

        private void AddRange(uint first, uint last)
        {
            lock (sync)
            {
                ranges.Add(new KeyValuePair<uint, uint>(first, last));
            }
        }

        private static bool TryParse(string ipNumber, out uint address)
        {
            address = 0;
            IPAddress ip;
            if (string.IsNullOrWhiteSpace(ipNumber) || !IPAddress.TryParse(ipNumber.Trim(), out ip))
                return false;
            if (ip.IsIPv4MappedToIPv6)
                ip = ip.MapToIPv4();
            if (ip.AddressFamily != AddressFamily.InterNetwork)
                return false;

            byte[] bytes = ip.GetAddressBytes();
            address = ((uint)bytes[0] << 24) | ((uint)bytes[1] << 16) | ((uint)bytes[2] << 8) | bytes[3];
            return true;
        }

        private static bool TryParseMask(string mask, out uint maskBits)
        {
            maskBits = 0;
            if (string.IsNullOrWhiteSpace(mask))
                return false;

            int bits;
            if (int.TryParse(mask.Trim(), out bits))
            {
                if (bits < 0 || bits > 32)
                    return false;
                maskBits = bits == 0 ? 0 : uint.MaxValue << (32 - bits);
                return true;
            }
            return TryParse(mask, out maskBits);
        }
    }
}
