/*
 * Checks what the server finds about its network: the UDP announcement of its port, the addresses
 * it picks up, the firewall rule it polls, and IpTools' broadcast-address and free-port helpers.
 */
using Microsoft.Extensions.DependencyInjection;
using MouseLink.MVVM.ViewModel;
using MouseLink.Server.Method;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace MouseLink.Server.Tests;

[Collection("server")]
public class DiscoveryTests(ServerFixture server) {
    private static readonly IPAddress NamespaceAddress = IPAddress.Parse("10.200.0.1");

    [Fact]
    public async Task BroadcastsPortToNamespaceBroadcastAddress() {
        var connect = server.Services.GetRequiredService<ConnectPageViewModel>();
        using var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        // Lets this socket bind the same UDP port as any other listener on it.
        socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        // Needed so the receive reports the packet's destination address, not only its sender.
        socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.PacketInformation, true);
        socket.Bind(new IPEndPoint(IPAddress.Any, connect.Port));

        var buffer = new byte[256];
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(5));
        // Fails after five seconds if no announcement arrives.
        var received = await socket.ReceiveMessageFromAsync(buffer, new IPEndPoint(IPAddress.Any, 0), timeout.Token);
        Assert.Equal($"MOUSE_LINK_SERVER:{connect.Port}", Encoding.ASCII.GetString(buffer, 0, received.ReceivedBytes));
        Assert.Equal(IPAddress.Parse("10.200.0.255"), received.PacketInformation.Address);

        // The namespace address is the only one found, so no other interface is counted.
        Assert.Equal([NamespaceAddress], connect.IpAddresses);
        Assert.Equal(NamespaceAddress, connect.IpAddress);
    }

    [Fact]
    public async Task FirewallWatchAsksUntilRuleAllows() {
        var firewall = server.Services.GetRequiredService<FirewallViewModel>();
        // Each netsh call the server makes is one line in the record file.
        int Asked() => server.Recorded().Count(line => line.StartsWith("netsh advfirewall firewall show rule name=MouseLink"));

        string Rule(string action) => $"""
            Rule Name:                            MouseLink
            ----------------------------------------------------------------------
            Enabled:                              Yes
            Direction:                            In
            Action:                               {action}

            """;

        // Two asks with no rule yet: the first may have started before the test, the second surely
        // saw no rule.
        await ServerFixture.Until(() => Asked() >= 2);
        Assert.False(firewall.Allow);

        // A rule that blocks the program does not let it in.
        File.WriteAllText(server.Rules, Rule("Block"));
        int blocked = Asked();
        // Two more asks, so at least one of them read the Block rule and not the old state.
        await ServerFixture.Until(() => Asked() >= blocked + 2);
        Assert.False(firewall.Allow);

        File.WriteAllText(server.Rules, Rule("Allow"));
        await ServerFixture.Until(() => firewall.Allow == true);
        // Once allowed it asks once a minute.
        await Task.Delay(1500);
        // Taken after a pause, so an ask already under way when Allow was seen is counted, and two
        // quiet seconds prove the slower pace.
        int asked = Asked();
        await Task.Delay(2000);
        Assert.Equal(asked, Asked());
    }

    [Fact]
    public void BroadcastAddressFromMask() {
        Assert.Equal(IPAddress.Parse("192.168.1.255"), IpTools.GetBroadcastAddress(IPAddress.Parse("192.168.1.20"), IPAddress.Parse("255.255.255.0")));
        // A mask of another address family than the address is refused.
        Assert.Throws<ArgumentException>(() => IpTools.GetBroadcastAddress(IPAddress.Parse("192.168.1.20"), IPAddress.IPv6Loopback));
    }

    [Fact]
    public void NextFreePortWhenTaken() {
        // Port 0 lets the system pick a free port, which the listener then holds.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        Assert.True(IpTools.PortIsUse(port));
        // With port taken, the next one up is returned, as long as it is free.
        Assert.Equal(port + 1, IpTools.FindCanUsePort(port));
        listener.Stop();
        Assert.Equal(port, IpTools.FindCanUsePort(port));
    }
}
