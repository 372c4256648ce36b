/*
 * Compares the machine facts that CommonTool reads with the same facts taken from .NET on the test
 * host. The IP is either empty or an IPv4 address, and the hardware ID is empty where its lookups
 * are absent.
 */
using System;
using System.Net;
using Com.FenvoTo;
using Xunit;

public class MachineTests
{
    [Fact]
    public void MachineFactsAreRead()
    {
        Assert.Equal(Dns.GetHostName().Trim(), CommonTool.GetHostName());
        Assert.Equal(Environment.MachineName, CommonTool.GetMachineName());
        string ip = CommonTool.GetLocalIP();
        Assert.True(ip == "" || IPAddress.Parse(ip).AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
        Assert.Contains(Environment.OSVersion.Version.ToString(), CommonTool.GetOSVersion());
        // No WMI and no wininet here: each goes through its own catch.
        Assert.Equal("", CommonTool.GetHardwareID());
        Assert.True(CommonTool.LocalConnectionStatus());
    }
}
