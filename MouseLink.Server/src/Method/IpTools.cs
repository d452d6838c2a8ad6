/*
 * Network helpers over NetworkInterface and the active TCP listener table. GetNetworkInterface and
 * GetLocalIp use the same filter: the interface is up, has a gateway and has an IPv4 address.
 * GetNetworkInterface returns the interfaces and GetLocalIp returns their IPv4 addresses.
 * GetSubnetMask and GetBroadcastAddress are used together to turn a local address into the
 * broadcast address of its subnet. GetMAC finds the interface that owns an address and formats its
 * hardware address.
 */
using System.Linq;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Collections.Generic;

namespace MouseLink.Server.Method {
    public class IpTools {
        /// <summary>
        /// Checks only TCP listeners, on any local address; UDP use of the port is not seen.
        /// </summary>
        public static bool PortIsUse(int port) {
            bool isUse = false;
            IPGlobalProperties iPGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            IPEndPoint[] iPEndPoints = iPGlobalProperties.GetActiveTcpListeners();
            foreach (IPEndPoint iPEndPoint in iPEndPoints) { if (iPEndPoint.Port == port) { isUse = true; break; } }
            return isUse;
        }

        /// <summary>
        /// Counts upward from StartPort; with 11521 and 11522 listening, the result is 11523.
        /// </summary>
        public static int FindCanUsePort(int StartPort) {
            int CanUsePort = StartPort;
            for (; PortIsUse(CanUsePort); CanUsePort++) { }
            return CanUsePort;
        }

        /// <summary>
        /// Each qualifying interface is added once, because the inner loop stops at its first IPv4
        /// address.
        /// </summary>
        public static List<NetworkInterface> GetNetworkInterface() {
            List<NetworkInterface> networkInterfaces = [];

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces()) {
                if (nic.OperationalStatus == OperationalStatus.Up) {
                    IPInterfaceProperties ipProps = nic.GetIPProperties();
                    if (ipProps.GatewayAddresses.FirstOrDefault() != null) {
                        foreach (UnicastIPAddressInformation addrInfo in ipProps.UnicastAddresses) {
                            if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork) {
                                networkInterfaces.Add(nic);
                                break;
                            }
                        }
                    }
                }
            }

            return networkInterfaces;
        }
        /// <summary>
        /// Unlike GetNetworkInterface, adds every IPv4 address, so an interface holding two
        /// addresses gives two entries. The list is empty when nothing qualifies.
        /// </summary>
        public static List<IPAddress> GetLocalIp() {
            List<IPAddress> ipAddresses = [];

            foreach (var nic in NetworkInterface.GetAllNetworkInterfaces()) {
                if (nic.OperationalStatus != OperationalStatus.Up) {
                    continue;
                }
                IPInterfaceProperties ipProps = nic.GetIPProperties();
                if (ipProps.GatewayAddresses.FirstOrDefault() == null) {
                    continue;
                }

                foreach (var addrInfo in ipProps.UnicastAddresses) {
                    if (addrInfo.Address.AddressFamily == AddressFamily.InterNetwork) {
                        ipAddresses.Add(addrInfo.Address);
                    }
                }
            }
            return ipAddresses;
        }

        /// <summary>
        /// Compares addresses as strings and takes the first up, non-loopback match; returns null
        /// when none matches.
        /// </summary>
        public static string GetMAC(string Ip) {
            var nic = NetworkInterface.GetAllNetworkInterfaces().
                                Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback).
                                Where(nic =>
                                    nic.GetIPProperties().UnicastAddresses.Any(adr => adr.Address.ToString() == Ip)
                                ).FirstOrDefault();
            if (nic != null) {
                var Mac = nic.GetPhysicalAddress().ToString();
                // Splits the hex string into two-character pairs, so "001122334455" becomes
                // "00:11:22:33:44:55".
                var string_set = Enumerable.Range(0, Mac.Length / 2).Select(i => Mac.Substring(i * 2, 2));
                Mac = String.Join(":", string_set);
                return Mac;
            }
            return null;
        }

        /// <summary>
        /// Scans every adapter, including ones that are down.
        /// </summary>
        public static IPAddress GetSubnetMask(IPAddress address) {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces()) {
                foreach (UnicastIPAddressInformation unicastIPAddressInformation in adapter.GetIPProperties().UnicastAddresses) {
                    if (unicastIPAddressInformation.Address.AddressFamily == AddressFamily.InterNetwork) {
                        if (address.Equals(unicastIPAddressInformation.Address)) {
                            return unicastIPAddressInformation.IPv4Mask;
                        }
                    }
                }
            }
            // Callers rely on this exception to skip an address that has no mask.
            throw new ArgumentException(string.Format("Can't find subnetmask for IP address '{0}'", address));
        }

        public static IPAddress GetBroadcastAddress(IPAddress address, IPAddress subnetMask) {
            byte[] ipAdressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            if (ipAdressBytes.Length != subnetMaskBytes.Length) {
                throw new ArgumentException("Lengths of IP address and subnet mask do not match.");
            }

            byte[] broadcastAddress = new byte[ipAdressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++) {
                // XOR with 255 inverts the mask byte, and OR fills those host bits in the address.
                broadcastAddress[i] = (byte)(ipAdressBytes[i] | (subnetMaskBytes[i] ^ 255));
            }
            return new IPAddress(broadcastAddress);
        }
    }
}
