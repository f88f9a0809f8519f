using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmUnempBD;
using Xunit;

namespace KNmUnempBD.Tests
{
    /// <summary>
    /// Drives KNmUnemp as its COM caller does (Set_Appserver, ProgramLogin, then the member)
    /// against the stand-in service hosted in this process on a free loopback port.
    /// </summary>
    public class KNmUnempTests : IDisposable
    {
        int port;
        ServiceHost host;
        KNmUnemp unemp = new KNmUnemp();
        object data;
        string error;

        public KNmUnempTests()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmUnempService.Open(port);
            unemp.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            unemp.Dispose();
            host.Abort();
        }

        int Login(string user)
        {
            return unemp.ProgramLogin(new object[] { user, "clave" }, out data, out error);
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheReason()
        {
            Assert.Equal(0, Login("ana"));
            Assert.Equal("ana", ((object[])data)[0]);
            Assert.Equal(1, Login(""));
            Assert.Equal("A user is required", error);
        }
    }
}
