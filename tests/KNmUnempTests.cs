using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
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
        /// <summary>
        /// Out targets shared by Login and the tests, so asserts can read what the last call wrote.
        /// </summary>
        object data;
        string error;

        public KNmUnempTests()
        {
            // Port 0 makes the OS pick a free loopback port. The listener is stopped so that the
            // service host can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = KNmUnempService.Open(port);
        }

        public void Dispose()
        {
            unemp.Dispose();
            // Abort drops the host at once, without waiting for open sessions to end.
            host.Abort();
        }

        int Connect(string user)
        {
            unemp.Set_Appserver("localhost", port.ToString());
            return Login(user);
        }

        int Login(string user)
        {
            return unemp.ProgramLogin(new object[] { user, "clave" }, out data, out error);
        }

        [Fact]
        public void ProgramLoginReturnsTheUserOrTheReason()
        {
            Assert.Equal(0, Connect("ana"));
            Assert.Equal("ana", ((object[])data)[0]);
            Assert.Equal(1, Login(""));
            Assert.Equal("A user is required", error);
        }

        [Fact]
        public void GenericAnswersTheMethodAndSendsNullAsEmpty()
        {
            Connect("ana");
            Assert.Equal(2, unemp.Generic(new object[] { "Nomina", 2026 }, out data));
            // The first output is the method name followed by the remaining inputs joined by
            // commas, so "Nomina" with 2026 gives "Nomina(2026)". The return value is the input
            // count, 2.
            Assert.Equal("Nomina(2026)", ((object[])data)[0]);
            Assert.Equal(0, unemp.Generic(DBNull.Value, out data));
        }

        [Fact]
        public void BuscarFechaServidorGivesTheServerDate()
        {
            Connect("ana");
            // Only the dates are compared, because the server time and the local time differ by
            // the round trip.
            Assert.Equal(DateTime.Now.Date, unemp.BuscarFechaServidor().Date);
        }

        [Fact]
        public void ActualizarSalidasReachesTheServer()
        {
            Connect("ana");
            unemp.ActualizarSalidas("PROG01");
            // Received is static and shared by every test that runs, so the check is Contains
            // rather than an exact list.
            Assert.Contains("ActualizarSalidas PROG01", KNmUnempService.Received);
        }

        [Fact]
        public void BuscarPathProgramaArregloGivesOneLinePerProgram()
        {
            Connect("ana");
            unemp.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "pdf", "A", "ana", out data);
            // Each program becomes name.exe followed by the parameters, the user type and the user
            // code, separated by spaces.
            Assert.Equal(new object[] { "NM001.exe pdf A ana", "NM002.exe pdf A ana" }, (object[])data);
        }

        [Fact]
        public void GenerarRMTCountsTheData()
        {
            Connect("ana");
            Assert.Equal(3, unemp.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresaShowsInLaterAnswers()
        {
            Connect("ana");
            unemp.AsignaEmpresa(new object[] { "EMP01" });
            unemp.Generic(new object[] { "Nomina" }, out data);
            // The company is kept by the service's per-session instance, so AsignaEmpresa on the
            // same session shows up as the third output of Generic.
            Assert.Equal("EMP01", ((object[])data)[2]);
        }

        [Fact]
        public void EjecutarSQLAnswersOrGivesTheReason()
        {
            Connect("ana");
            Assert.Equal(0, unemp.EjecutarSQL(new object[] { "select ?", 7 }, out data, out error));
            Assert.Equal(new object[] { "select ?", 7 }, (object[])data);
            Assert.NotEqual(0, unemp.EjecutarSQL(new object[] { "" }, out data, out error));
            Assert.Equal("No statement was given", error);
        }

        [Fact]
        public void AppServerKeepsAndGivesBackTheDataPacket()
        {
            // The AS_ members are reached through the Midas.IAppServer view of the same KNmUnemp.
            Midas.IAppServer server = unemp;
            Connect("ana");
            object owner = null, parameters = DBNull.Value;
            int errors, records;
            Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Empleados", new byte[] { 1, 2, 3 }, 0, out errors, ref owner));
            Assert.Equal(0, errors);
            // GetRecords returns the bytes that ApplyUpdates stored, and RecsOut is their length,
            // 3. Params comes back as an empty string whatever was passed: DBNull here, and an
            // array on the next call.
            Assert.Equal(new byte[] { 1, 2, 3 }, server.AS_GetRecords("Empleados", -1, out records, 0, null, ref parameters, ref owner));
            Assert.Equal(3, records);
            Assert.Equal("", parameters);
            parameters = new object[] { "x" };
            server.AS_GetRecords("Empleados", -1, out records, 0, "", ref parameters, ref owner);
            Assert.Equal("", parameters);
            Assert.Contains("Empleados", ((string)server.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AppServerAnswersRequestsAndExecutes()
        {
            Midas.IAppServer server = unemp;
            Connect("ana");
            object owner = "o", parameters = null;
            Assert.Equal("Empleados:o", server.AS_GetParams("Empleados", ref owner));
            Assert.Equal("Empleados:2:fila", server.AS_RowRequest("Empleados", "fila", 2, ref owner));
            Assert.Equal("Empleados:1:", server.AS_DataRequest("Empleados", DBNull.Value));
            server.AS_Execute("Empleados", "delete tmp", ref parameters, ref owner);
            Assert.Contains("AS_Execute Empleados delete tmp", KNmUnempService.Received);
        }

        [Fact]
        public void ServiceFaultsReachTheCallerWithTheirMessage()
        {
            unemp.Set_Appserver("localhost", port.ToString());
            // A fault raised by the service reaches the caller as a COMException that carries the
            // fault's message.
            Assert.Equal("No user has logged in on this session", Assert.Throws<COMException>(() => unemp.BuscarFechaServidor()).Message);
            Login("ana");
            Assert.Equal("GenerarRMT received no data", Assert.Throws<COMException>(() => unemp.GenerarRMT(new object[0])).Message);
            object owner = null, parameters = null;
            Midas.IAppServer server = unemp;
            Assert.Equal("AS_Execute Empleados received nothing", Assert.Throws<COMException>(() => server.AS_Execute("Empleados", "", ref parameters, ref owner)).Message);
        }

        /// <summary>
        /// Closing the host drops the client's session and the per-session user and company. The
        /// static Received and Providers survive the reopen on the same port.
        /// </summary>
        void Restart()
        {
            host.Close();
            host = KNmUnempService.Open(port);
        }

        /// <summary>
        /// Opens a session and logs in as user, then closes the service under it and opens it again.
        /// </summary>
        void LoseConnection(string user)
        {
            Connect(user);
            Restart();
        }

        [Fact]
        public void LostConnectionReconnectsAndReplaysTheLogin()
        {
            Midas.IAppServer server = unemp;
            object owner = null, parameters = "";
            int errors, records;
            Connect("ana");
            server.AS_ApplyUpdates("Cargos", new byte[] { 9 }, 0, out errors, ref owner);
            Restart();
            // Providers survived the restart. The call succeeds only if a logged-in session
            // exists, so KNmUnemp must have reopened the channel and logged in again as ana.
            Assert.Equal(new byte[] { 9 }, server.AS_GetRecords("Cargos", -1, out records, 0, "", ref parameters, ref owner));
        }

        [Fact]
        public void LostConnectionFailsWhereNoReconnectIsMade()
        {
            Midas.IAppServer server = unemp;
            // Each member below is expected to surface a lost session with this text after the
            // TimeoutException type name. Generic, AS_ApplyUpdates and AS_DataRequest add no
            // separator, while EjecutarSQL and BuscarFechaServidor add two spaces.
            string message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
            object owner = null, parameters = null;
            int errors;
            LoseConnection("ana");
            Assert.Equal("System.TimeoutException" + message, Assert.Throws<COMException>(() => unemp.Generic(new object[] { "Nomina" }, out data)).Message);
            LoseConnection("ana");
            Assert.Equal("System.TimeoutException  " + message, Assert.Throws<COMException>(() => unemp.EjecutarSQL(new object[] { "select 1" }, out data, out error)).Message);
            LoseConnection("ana");
            Assert.Equal("System.TimeoutException" + message, Assert.Throws<COMException>(() => server.AS_ApplyUpdates("Cargos", new byte[] { 9 }, 0, out errors, ref owner)).Message);
            LoseConnection("ana");
            Assert.Equal("System.TimeoutException  " + message, Assert.Throws<COMException>(() => unemp.BuscarFechaServidor()).Message);
            LoseConnection("ana");
            Assert.Equal("System.TimeoutException" + message, Assert.Throws<COMException>(() => server.AS_DataRequest("Cargos", DBNull.Value)).Message);
            LoseConnection("ana");
            // AS_Execute throws and the command never reaches the reopened service, so that call
            // is not retried.
            Assert.Throws<COMException>(() => server.AS_Execute("Cargos", "update once", ref parameters, ref owner));
            Assert.DoesNotContain("AS_Execute Cargos update once", KNmUnempService.Received);
            LoseConnection("ana");
            // Logging in again after the loss still returns 0, but data holds 0 and error is not
            // empty.
            Assert.Equal(0, Login("ana"));
            Assert.Equal(0, data);
            Assert.False(string.IsNullOrEmpty(error));
        }

        [Fact]
        public void RefusedReplayedLoginThrowsItsReason()
        {
            // The first login with an empty user is refused and is not checked. After the restart,
            // the replayed login is refused again, and its reason becomes the COMException
            // message.
            LoseConnection("");
            Assert.Equal("A user is required", Assert.Throws<COMException>(() => unemp.EjecutarSQL(new object[] { "select 1" }, out data, out error)).Message);
        }
    }
}
