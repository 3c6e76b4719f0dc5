/*
 * Integration tests that run the stub server in this process on a free loopback port and drive it
 * through a real net.tcp KAcTipla client. xUnit builds a new instance for each test, so every test
 * gets its own host, a client already logged in as "juan" and a fresh OwnerData, and Dispose
 * aborts whichever host is current. The server's Registros dictionary is static, so records
 * outlive a host restart and the test that wrote them; each test writes under its own provider
 * name to keep them apart. Reiniciar restarts the host on the same port to check how the client
 * handles lost sessions.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using Xunit;

using KAcTiplaWCF;

namespace KAcTiplaBD.Tests
{
    public class KAcTiplaTests : IDisposable
    {
        int Puerto;
        ServiceHost host;
        KAcTipla tipla;
        object OwnerData = null;

        public KAcTiplaTests()
        {
            // Port 0 lets the OS pick a free loopback port; the listener is stopped at once so the
            // service host can bind it, and Reiniciar reuses the same number.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = Servicio.Abrir(Puerto);
            tipla = Conectar("juan");
        }

        public void Dispose()
        {
            // Abort rather than Close, since some tests have already aborted the host or replaced
            // it through Reiniciar.
            host.Abort();
        }

        KAcTipla Conectar(string usuario)
        {
            KAcTipla cliente = new KAcTipla();
            cliente.Set_Appserver("localhost:" + Puerto, "KAcTiplaWCF");
            object data_out;
            string error;
            // The stub reads only the first item as the user, so "clave" is ignored; the assert
            // stops the test here if the login fails.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { usuario, "clave" }, out data_out, out error));
            return cliente;
        }

        //El servidor se cae y vuelve en el mismo puerto
        void Reiniciar()
        {
            // The new host's sessions start with no user, so later calls on existing clients
            // depend on how the client recovers the session.
            host.Close();
            host = Servicio.Abrir(Puerto);
        }

        [Fact]
        public void ProgramLogin_EntraConElUsuarioYRechazaElVacio()
        {
            object data_out;
            string error;
            KAcTipla cliente = new KAcTipla();
            cliente.Set_Appserver("localhost:" + Puerto, "KAcTiplaWCF");
            // The stub answers a good login with a one-element array holding the user name, and an
            // empty user with 1 and its message rather than an exception.
            Assert.Equal(0, cliente.ProgramLogin(new object[] { "ana", "clave" }, out data_out, out error));
            Assert.Equal(new object[] { "ana" }, (object[])data_out);
            Assert.Equal(1, cliente.ProgramLogin(new object[] { "", "clave" }, out data_out, out error));
            Assert.Equal("Debe indicar el usuario", error);
        }

        [Fact]
        public void AS_ApplyUpdates_SeLeeConAS_GetRecords()
        {
            int ErrorCount, RecsOut;
            object Params = DBNull.Value;
            // The stub returns null from AS_ApplyUpdates; the test expects the client to turn that
            // into DBNull.Value.
            Assert.Equal(DBNull.Value, tipla.AS_ApplyUpdates("Pedidos", "pedido 1", 0, out ErrorCount, ref OwnerData));
            tipla.AS_ApplyUpdates("Pedidos", "pedido 2", 0, out ErrorCount, ref OwnerData);
            Assert.Equal(0, ErrorCount);
            // Trace: stored "pedido 1" and "pedido 2", and CommandText "2" keeps only "pedido 2",
            // so the newline join gives "pedido 2" and RecsOut is 1.
            Assert.Equal("pedido 2", tipla.AS_GetRecords("Pedidos", 10, out RecsOut, 0, "2", ref Params, ref OwnerData));
            Assert.Equal(1, RecsOut);
        }

        [Fact]
        public void AS_GetRecords_EnviaNullDBNullYValorComoArregloYDevuelveParamsVacio()
        {
            int ErrorCount, RecsOut;
            tipla.AS_ApplyUpdates("Clientes", "cliente 1", 0, out ErrorCount, ref OwnerData);
            object Params = DBNull.Value;
            Assert.Equal("cliente 1", tipla.AS_GetRecords("Clientes", 10, out RecsOut, 0, null, ref Params, ref OwnerData));
            // The stub writes "count:items" of the received Params into OwnerData, so "1:" means
            // DBNull.Value arrived as a one-element array whose item prints empty; Params itself
            // is expected back as "".
            Assert.Equal("1:", OwnerData);
            Assert.Equal("", Params);
            Params = 5;
            tipla.AS_GetRecords("Clientes", 10, out RecsOut, 0, "", ref Params, ref OwnerData);
            // A plain 5 is expected to arrive wrapped in a one-element array ("1:5"), while an
            // existing array goes over as is, giving "2:5,a".
            Assert.Equal("1:5", OwnerData);
            Params = new object[] { 5, "a" };
            tipla.AS_GetRecords("Clientes", 10, out RecsOut, 0, "", ref Params, ref OwnerData);
            Assert.Equal("2:5,a", OwnerData);
            Assert.Equal("", Params);
        }

        [Fact]
        public void AS_GetProviderNames_Y_AS_GetParams()
        {
            int ErrorCount;
            tipla.AS_ApplyUpdates("Facturas", "factura 1", 0, out ErrorCount, ref OwnerData);
            Assert.Contains("Facturas", (string)tipla.AS_GetProviderNames());
            // Empresa is still "" in this session, so the result is "Facturas@", and OwnerData
            // gets the session user.
            Assert.Equal("Facturas@", tipla.AS_GetParams("Facturas", ref OwnerData));
            Assert.Equal("juan", OwnerData);
        }

        [Fact]
        public void AS_DataRequest_AS_RowRequest_Y_AS_Execute()
        {
            Assert.Equal("Pedidos 2:1,a", tipla.AS_DataRequest("Pedidos", new object[] { 1, "a" }));
            // DBNull.Value is expected to reach AS_DataRequest as a one-element array, so the stub
            // gives "1:" after the provider name.
            Assert.Equal("Pedidos 1:", tipla.AS_DataRequest("Pedidos", DBNull.Value));
            Assert.Equal("Pedidos fila 3", tipla.AS_RowRequest("Pedidos", "fila", 3, ref OwnerData));
            object Params = "x";
            tipla.AS_Execute("Pedidos", "borrar", ref Params, ref OwnerData);
            Assert.Equal("Pedidos borrar x", Params);
        }

        [Fact]
        public void Generic_EnviaElArregloYDBNullComoVacio()
        {
            object pDataOUT;
            Assert.Equal(2, tipla.Generic(new object[] { "a", 1 }, out pDataOUT));
            // The stub puts the session user and company ahead of the received items and returns
            // their count: {"a",1} gives 2 and {"juan","","a",1}, while DBNull.Value gives 1 and
            // one empty item.
            Assert.Equal(new object[] { "juan", "", "a", 1 }, (object[])pDataOUT);
            Assert.Equal(1, tipla.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "juan", "", "" }, (object[])pDataOUT);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // Client and server share the machine clock, so a minute either side is enough.
            Assert.InRange(tipla.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // The server runs in this process, so its Console.WriteLine lands in this writer; the
            // finally restores the console even if the call throws.
            Console.SetOut(salida);
            try
            {
                tipla.ActualizarSalidas("NM001");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("NM001 del usuario juan", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_Y_AsignaEmpresa()
        {
            object pDataOUT;
            // Empresa is kept per session, so it must be set on the same client first:
            // "EMP1"+"/A"+"/juan"+"/NM001"+"?p" gives "EMP1/A/juan/NM001?p".
            tipla.AsignaEmpresa(new object[] { "EMP1" });
            tipla.BuscarPathProgramaArreglo(new object[] { "NM001", "NM002" }, "?p", "A", "juan", out pDataOUT);
            Assert.Equal(new object[] { "EMP1/A/juan/NM001?p", "EMP1/A/juan/NM002?p" }, (object[])pDataOUT);
        }

        [Fact]
        public void GenerarRMT_EnviaElArreglo()
        {
            Assert.Equal(3, tipla.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveLaRespuesta()
        {
            object pDataOUT;
            string pStError;
            Assert.Equal(1, tipla.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "juan", "", "select 1" }, (object[])pDataOUT);
            Assert.Equal("", pStError);
        }

        [Fact]
        public void TrasReiniciarElServidor_ReconectaYEntraDeNuevo()
        {
            int ErrorCount, RecsOut;
            object Params = DBNull.Value;
            tipla.AS_ApplyUpdates("Reconexion", "registro 1", 0, out ErrorCount, ref OwnerData);
            // The record survives the restart because Registros is static; the calls after each
            // restart only succeed if the client logs in again as "juan", since the new session
            // starts with no user.
            Reiniciar();
            Assert.Equal("registro 1", tipla.AS_GetRecords("Reconexion", 10, out RecsOut, 0, "", ref Params, ref OwnerData));
            Reiniciar();
            object pDataOUT;
            string pStError;
            Assert.Equal(1, tipla.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "juan", "", "select 1" }, (object[])pDataOUT);
        }

        [Fact]
        public void TrasReiniciarElServidor_ElLoginRechazadoLlegaComoCOMException()
        {
            object data_out;
            string error;
            int RecsOut;
            object Params = DBNull.Value;
            // The rejected login leaves the old session's user in place on the stub, so nothing
            // fails yet; after the restart the test expects the client to replay this empty-user
            // login and raise its message as a COMException.
            tipla.ProgramLogin(new object[] { "", "clave" }, out data_out, out error);
            Reiniciar();
            COMException ex = Assert.Throws<COMException>(() => tipla.AS_GetRecords("Reconexion", 10, out RecsOut, 0, "", ref Params, ref OwnerData));
            Assert.Equal("Debe indicar el usuario", ex.Message);
        }

        [Fact]
        public void TrasReiniciarElServidor_LasLlamadasSinReintentoLanzanCOMException()
        {
            object pDataOUT;
            object Params = "x";
            KAcTipla fecha = Conectar("ana"), execute = Conectar("luis");
            // Unlike AS_GetRecords and EjecutarSQL, these three calls are expected to fail after
            // the restart instead of logging in again; each uses its own client so that one
            // failure cannot affect the others.
            Reiniciar();
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => tipla.Generic(new object[] { "a" }, out pDataOUT)).Message);
            Assert.Contains("El tiempo de inactividad", Assert.Throws<COMException>(() => fecha.BuscarFechaServidor()).Message);
            Assert.Throws<COMException>(() => execute.AS_Execute("Pedidos", "borrar", ref Params, ref OwnerData));
        }

        [Fact]
        public void FaultDelServidor_LlegaComoCOMExceptionConSuMensaje()
        {
            KAcTipla cliente = new KAcTipla();
            cliente.Set_Appserver("localhost:" + Puerto, "KAcTiplaWCF");
            // Without a login, the stub's session check throws a FaultException, and the test
            // expects its message unchanged in a COMException.
            Assert.Equal("No se ha iniciado sesion", Assert.Throws<COMException>(() => cliente.AS_GetProviderNames()).Message);
        }

        [Fact]
        public void ProgramLogin_SinServidor_DevuelveUnoYElError()
        {
            object data_out;
            string error;
            // With no host listening, login is expected to fail through its return value, with 0
            // in data_out and a non-empty error, not by throwing.
            host.Abort();
            Assert.Equal(1, tipla.ProgramLogin(new object[] { "juan", "clave" }, out data_out, out error));
            Assert.Equal(0, data_out);
            Assert.NotEmpty(error);
        }

        [Fact]
        public void LlamadaAntesDeSet_Appserver_LanzaCOMException()
        {
            Assert.Throws<COMException>(() => new KAcTipla().BuscarFechaServidor());
        }

        [Fact]
        public void Dispose_CierraElCanalYNoFallaConElServidorCaido()
        {
            KAcTipla caido = Conectar("ana");
            // A disposed client is expected to reject calls with a COMException, and a client
            // whose server was aborted must fail its call the same way and still dispose without
            // throwing.
            tipla.Dispose();
            Assert.Throws<COMException>(() => tipla.BuscarFechaServidor());
            host.Abort();
            Assert.Throws<COMException>(() => caido.BuscarFechaServidor());
            caido.Dispose();
        }
    }
}
