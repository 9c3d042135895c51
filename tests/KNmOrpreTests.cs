using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using KNmOrpreBD;
using KNmOrpreServer;
using Xunit;

// Each test drives KNmOrpre as a COM caller does, against the stand-in server hosted on a free port.
public class KNmOrpreTests : IDisposable
{
    readonly int port;
    readonly ServiceHost host;

    public KNmOrpreTests()
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        host = KNmOrpreService.Open(port);
    }

    public void Dispose()
    {
        host.Close();
    }

    [Fact]
    public void ProgramLogin_EchoesTheProgramOrReturnsTheServerError()
    {
        KNmOrpre server = new KNmOrpre();
        server.Set_Appserver("localhost", port.ToString());
        object dataOut;
        string error;
        Assert.Equal(0, server.ProgramLogin(new object[] { "PRG01", 1 }, out dataOut, out error));
        Assert.IsType<DateTime>(((object[])dataOut)[0]);
        Assert.Equal("PRG01", ((object[])dataOut)[1]);
        Assert.Equal(1, server.ProgramLogin(new object[] { "", 1 }, out dataOut, out error));
        Assert.Equal("No program was given to log in", error);
    }
}
