/*
 * Runs KNmOrpre the way a COM caller does, against KNmOrpreService hosted in this process on a
 * port chosen per test class instance. The server's providers, HTML program set, SQL log and RMT
 * counter are static, so they outlive each host and are shared by every test. Each test therefore
 * uses its own provider name, and counters are checked against their previous value rather than a
 * fixed number.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmOrpreBD;
using KNmOrpreServer;
using Xunit;

// Each test drives KNmOrpre as a COM caller does, against the stand-in server hosted on a free port.
public class KNmOrpreTests : IDisposable
{
    const string Inactivity = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";
    readonly int port;
    ServiceHost host;
    /// <summary>
    /// Passed by ref to every provider call; the server never assigns OwnerData.
    /// </summary>
    object ownerData = null;

    public KNmOrpreTests()
    {
        // Binding to port 0 lets the OS pick a free port, and stopping the listener releases it so
        // the service host can open it.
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

    /// <summary>
    /// The login result is ignored; Connect("") leaves a client whose login the server refused with
    /// code 1.
    /// </summary>
    KNmOrpre Connect(string program = "PRG01")
    {
        KNmOrpre server = new KNmOrpre();
        server.Set_Appserver("localhost", port.ToString());
        object dataOut;
        string error;
        server.ProgramLogin(new object[] { program, 1 }, out dataOut, out error);
        return server;
    }

    /// <summary>
    /// The server splits the delta on '\n' and adds each line that is not yet in the provider as
    /// its own record.
    /// </summary>
    KNmOrpre WithRecords(string provider, string delta)
    {
        KNmOrpre server = Connect();
        int errorCount;
        server.AS_ApplyUpdates(provider, delta, 0, out errorCount, ref ownerData);
        return server;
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

    [Fact]
    public void AS_GetProviderNames_ListsTheProviders()
    {
        KNmOrpre server = WithRecords("Names", "n1");
        // Other tests add providers to the same static table, so this only checks membership.
        Assert.Contains("Names", ((string)server.AS_GetProviderNames()).Split('\n'));
    }

    [Fact]
    public void AS_ApplyUpdates_ReturnsNullOrTheRejectedRecords()
    {
        KNmOrpre server = Connect();
        int errorCount;
        // Both records are new, so the server returns null; the test expects KNmOrpre to hand that
        // back as DBNull.Value.
        Assert.Equal(DBNull.Value, server.AS_ApplyUpdates("Updates", "u1\nu2", 0, out errorCount, ref ownerData));
        Assert.Equal(0, errorCount);
        // u2 is already stored and is rejected, while u3 is added, so one rejection comes back.
        Assert.Equal("u2", server.AS_ApplyUpdates("Updates", "u2\nu3", 0, out errorCount, ref ownerData));
        Assert.Equal(1, errorCount);
    }

    [Fact]
    public void AS_GetRecords_SendsCommandTextAndParamsAsTheContractTakesThem()
    {
        KNmOrpre server = WithRecords("Records", "red apple\nred car\nblue car");
        int recsOut;
        object parameters = DBNull.Value;
        // "red" matches "red apple" and "red car", and Count 1 keeps only the first.
        Assert.Equal("red apple", server.AS_GetRecords("Records", 1, out recsOut, 0, "red", ref parameters, ref ownerData));
        Assert.Equal(1, recsOut);
        Assert.Equal("", parameters);
        parameters = "car";
        // The server calls string.Contains(CommandText), which throws on null, so this expectation
        // needs null to reach it as text every record contains. The single string "car" must also
        // arrive as one param, leaving the two car records.
        Assert.Equal("red car\nblue car", server.AS_GetRecords("Records", -1, out recsOut, 0, null, ref parameters, ref ownerData));
        Assert.Equal(2, recsOut);
        Assert.Equal("", parameters);
        parameters = new object[] { "red", "car" };
        // Each param must be contained in a record, so only "red car" has both "red" and "car".
        Assert.Equal("red car", server.AS_GetRecords("Records", -1, out recsOut, 0, "", ref parameters, ref ownerData));
    }

    [Fact]
    public void AS_DataRequest_SendsDataOrAnEmptyItem()
    {
        KNmOrpre server = Connect();
        Assert.Equal("a,1", server.AS_DataRequest("Data", new object[] { "a", 1 }));
        // The server joins the items with commas, so one empty item (or none) gives "".
        Assert.Equal("", server.AS_DataRequest("Data", DBNull.Value));
    }

    [Fact]
    public void AS_GetParams_ReturnsTheProviderRecordCount()
    {
        KNmOrpre server = WithRecords("Params", "p1\np2");
        Assert.Equal(2, server.AS_GetParams("Params", ref ownerData));
    }

    [Fact]
    public void AS_RowRequest_ReturnsTheRecordAtTheRow()
    {
        KNmOrpre server = WithRecords("Rows", "r0\nr1");
        // Rows are zero-based indexes into the provider's list.
        Assert.Equal("r1", server.AS_RowRequest("Rows", 1, 0, ref ownerData));
    }

    [Fact]
    public void AS_Execute_ReturnsItsParams()
    {
        KNmOrpre server = WithRecords("Execute", "x1\nx2\ny1");
        object parameters = null;
        server.AS_Execute("Execute", "x", ref parameters, ref ownerData);
        // RemoveAll drops x1 and x2 and its count, 2, is what the server writes into Params,
        // leaving only y1.
        Assert.Equal(2, parameters);
        Assert.Equal(1, server.AS_GetParams("Execute", ref ownerData));
    }

    [Fact]
    public void Generic_ReturnsTheCursorOrOneForAnEmptyProvider()
    {
        KNmOrpre server = WithRecords("Generic", "g1\nh1\ng2");
        object dataOut;
        Assert.Equal(0, server.Generic(new object[] { "Generic", "g" }, out dataOut));
        Assert.Equal(new object[] { "g1", "g2" }, dataOut);
        // The server reads pDataIN[0], so this result needs DBNull.Value to arrive as at least one
        // item naming an empty provider.
        Assert.Equal(1, server.Generic(DBNull.Value, out dataOut));
        Assert.Empty((object[])dataOut);
    }

    [Fact]
    public void BuscarFechaServidor_ReturnsTheServerDate()
    {
        // A two-minute window absorbs clock and call latency.
        Assert.InRange(Connect().BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ActualizarSalidas_AsignaEmpresa_BuscarPathProgramaArreglo_GiveTheProgramPaths()
    {
        KNmOrpre server = Connect();
        // The company is kept per session, so it must be assigned on this client before paths are
        // asked for. ActualizarSalidas adds to a set that all sessions share.
        server.AsignaEmpresa(new object[] { "EMP" });
        server.ActualizarSalidas("HTML01");
        object paths;
        server.BuscarPathProgramaArreglo(new object[] { "HTML01", "EXE01" }, "", "", "", out paths);
        Assert.Equal(new object[] { "EMP/HTML01.html", "EMP/EXE01.exe" }, paths);
    }

    [Fact]
    public void GenerarRMT_ReturnsTheNextNumber()
    {
        KNmOrpre server = Connect();
        int first = server.GenerarRMT(new object[] { "RMT" });
        // The counter is shared by every session, so only the step of one is checked.
        Assert.Equal(first + 1, server.GenerarRMT(new object[] { "RMT" }));
    }

    [Fact]
    public void EjecutarSQL_RunsTheStatementOrReturnsTheServerError()
    {
        KNmOrpre server = Connect();
        object dataOut;
        string error;
        Assert.Equal(0, server.EjecutarSQL(new object[] { "update t set a = 1" }, out dataOut, out error));
        int logged = (int)((object[])dataOut)[0];
        server.EjecutarSQL(new object[] { "update t set a = 2" }, out dataOut, out error);
        // The log is shared, so its count is checked relative to the previous call.
        Assert.Equal(logged + 1, ((object[])dataOut)[0]);
        Assert.Equal(1, server.EjecutarSQL(new object[] { "" }, out dataOut, out error));
        Assert.Equal("No statement was given", error);
    }

    [Fact]
    public void Dispose_ClosesTheSession()
    {
        KNmOrpre server = Connect();
        server.Dispose();
        Assert.Throws<COMException>(() => server.BuscarFechaServidor());
    }

    [Fact]
    public void ServerFaults_ReachTheCallerWithTheServerMessage()
    {
        KNmOrpre server = Connect();
        int recsOut;
        object parameters = DBNull.Value;
        // Asking for records creates the empty provider, and the resulting fault must surface as a
        // COMException carrying the server's text.
        Assert.Equal("Provider Empty holds no records",
            Assert.Throws<COMException>(() => server.AS_GetRecords("Empty", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);
        Assert.Equal("No program code was given", Assert.Throws<COMException>(() => server.ActualizarSalidas("")).Message);
    }

    [Fact]
    public void LostSession_IsReplayedOnlyByTheMethodsThatReconnect()
    {
        KNmOrpre records = WithRecords("Lost", "kept");
        records.AsignaEmpresa(new object[] { "EMP" });
        KNmOrpre sql = Connect(), updates = Connect(), date = Connect(), generic = Connect(), login = Connect(), execute = Connect();
        KNmOrpre refused = Connect("");
        // Reopening on the same port drops every session. Because the static records survive, a
        // client that reconnects still finds "kept".
        host.Close();
        host = KNmOrpreService.Open(port);

        int recsOut, errorCount;
        object parameters = DBNull.Value, dataOut, paths;
        string error;
        Assert.Equal("kept", records.AS_GetRecords("Lost", -1, out recsOut, 0, "", ref parameters, ref ownerData));
        // The new session starts with no company, so the "EMP/" prefix shows that the reconnect
        // sent AsignaEmpresa again.
        records.BuscarPathProgramaArreglo(new object[] { "EXE01" }, "", "", "", out paths);
        Assert.Equal(new object[] { "EMP/EXE01.exe" }, paths);
        Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => sql.EjecutarSQL(new object[] { "delete t" }, out dataOut, out error)).Message);
        Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => updates.AS_ApplyUpdates("Lost", "again", 0, out errorCount, ref ownerData)).Message);
        Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => date.BuscarFechaServidor()).Message);
        Assert.EndsWith(Inactivity, Assert.Throws<COMException>(() => generic.Generic(new object[] { "Lost" }, out dataOut)).Message);
        // A login on the lost session is expected to come back as code 1 with a message, not as an
        // exception.
        Assert.Equal(1, login.ProgramLogin(new object[] { "PRG01", 1 }, out dataOut, out error));
        Assert.NotEmpty(error);
        // The expected text is the server's login refusal, so this client's reconnect repeats its
        // login with the empty program.
        Assert.Equal("No program was given to log in",
            Assert.Throws<COMException>(() => refused.AS_GetRecords("Lost", -1, out recsOut, 0, "", ref parameters, ref ownerData)).Message);

        // A count of one afterwards shows the failed AS_Execute never removed "kept" on the
        // server.
        Assert.Throws<COMException>(() => execute.AS_Execute("Lost", "kept", ref parameters, ref ownerData));
        Assert.Equal(1, records.AS_GetParams("Lost", ref ownerData));
    }
}
