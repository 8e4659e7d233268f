/*
 * Runs KNmEstmi against the stub server in this same process over loopback net.tcp and checks what
 * each call returns. Servidor is an xUnit class fixture, so one host on one port serves every test
 * here, and each test opens its own logged-in clients through Conectar. The stub keeps providers
 * in a static dictionary that outlives Reiniciar, so each test writes under its own provider name
 * to keep records and counts apart. Service faults and lost channels are expected to reach the
 * caller as COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using Xunit;

namespace KNmEstmiBD.Tests
{
    /// <summary>
    /// El servidor de prueba (stubs/AppServer) en un puerto libre de loopback; Reiniciar lo aborta y
    /// lo abre de nuevo en el mismo puerto, de modo que las sesiones anteriores se pierden.
    /// </summary>
    public class Servidor : IDisposable
    {
        public readonly string Puerto;
        public readonly StringWriter Salida = new StringWriter();
        private ServiceHost host;

        public Servidor()
        {
            // Port 0 lets the system pick a free loopback port; the listener is stopped at once so
            // the host can bind that number.
            var libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            Puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            // The stub writes its log lines from service threads; the synchronized writer keeps
            // them whole and lets tests search them in Salida.
            Console.SetOut(TextWriter.Synchronized(Salida));
            host = AppServerStub.Abrir(Puerto);
        }

        public void Reiniciar()
        {
            // Abort drops every open session, so clients lose their channel and the stub forgets
            // their login; reopening on the same Puerto keeps the clients' address valid.
            host.Abort();
            host = AppServerStub.Abrir(Puerto);
        }

        public void Dispose()
        {
            host.Abort();
        }
    }

    public class KNmEstmiTests : IClassFixture<Servidor>
    {
        private readonly Servidor servidor;
        /// <summary>
        /// xUnit builds a new instance for each test, so this starts at null in every test.
        /// </summary>
        private object OwnerData = null;

        public KNmEstmiTests(Servidor servidor)
        {
            this.servidor = servidor;
        }

        private int Login(KNmEstmi k, string clave, out object p_data_out, out string p_txtError)
        {
            return k.ProgramLogin(new object[] { "ana", clave }, out p_data_out, out p_txtError);
        }

        private KNmEstmi Conectar()
        {
            var k = new KNmEstmi();
            k.Set_Appserver("localhost", servidor.Puerto);
            object p_data_out;
            string p_txtError;
            // The stub faults every other call in a session without login, so each client logs in
            // first.
            Assert.Equal(0, Login(k, "secreto", out p_data_out, out p_txtError));
            return k;
        }

        private void Escribir(KNmEstmi k, string proveedor, params string[] registros)
        {
            int ErrorCount;
            foreach (string registro in registros)
            {
                // Each record goes as its own Delta, which the stub appends as one string; the
                // stub returns null, and KNmEstmi is expected to give DBNull.Value.
                Assert.Equal(DBNull.Value, k.AS_ApplyUpdates(proveedor, registro, 0, out ErrorCount, ref OwnerData));
            }
        }

        private object Leer(KNmEstmi k, string proveedor, ref object Params, out int RecsOut)
        {
            // Count 0 means no limit in the stub, and the first element of Params is its substring
            // filter.
            return k.AS_GetRecords(proveedor, 0, out RecsOut, 0, null, ref Params, ref OwnerData);
        }

        [Fact]
        public void ProgramLogin_DevuelveUsuario_Error_YCanalPerdido()
        {
            var k = Conectar();
            object p_data_out;
            string p_txtError;
            Assert.Equal(0, Login(k, "secreto", out p_data_out, out p_txtError));
            Assert.Equal(new object[] { "ana" }, p_data_out);

            Assert.Equal(1, Login(k, "", out p_data_out, out p_txtError));
            Assert.Equal("Usuario y clave son obligatorios", p_txtError);

            // The stub answers a successful login with an empty error text, so the non-empty
            // p_txtError expected after the restart comes from KNmEstmi.
            servidor.Reiniciar();
            Assert.Equal(0, Login(k, "secreto", out p_data_out, out p_txtError));
            Assert.NotEmpty(p_txtError);
        }

        [Fact]
        public void Lectura_PorProveedor()
        {
            var k = Conectar();
            Escribir(k, "Leer", "uno alfa", "dos beta", "tres alfa");
            int RecsOut;

            // DBNull.Value yields an empty filter, which every record contains, so all three come
            // back in insertion order; Params is expected back as "".
            object Params = DBNull.Value;
            Assert.Equal("uno alfa\ndos beta\ntres alfa", Leer(k, "Leer", ref Params, out RecsOut));
            Assert.Equal(3, RecsOut);
            Assert.Equal("", Params);

            Params = "alfa";
            Assert.Equal("uno alfa\ntres alfa", Leer(k, "Leer", ref Params, out RecsOut));
            Assert.Equal(2, RecsOut);
            Assert.Equal("", Params);

            Assert.Contains("Leer", ((string)k.AS_GetProviderNames()).Split(','));
            // 3 holds only because no other test writes to "Leer"; AS_RowRequest counts from 0, so
            // 1 gives the second record.
            Assert.Equal(3, k.AS_GetParams("Leer", ref OwnerData));
            Assert.Equal("dos beta", k.AS_RowRequest("Leer", 1, 0, ref OwnerData));
            Assert.Equal("", k.AS_DataRequest("Leer", DBNull.Value));
            Assert.Equal("a,b", k.AS_DataRequest("Leer", new object[] { "a", "b" }));
        }

        [Fact]
        public void Escritura_ApplyUpdatesYExecute()
        {
            var k = Conectar();
            Escribir(k, "Escribir", "uno", "dos");
            object Params = "";
            // AS_Execute removes every record equal to CommandText, so only "dos" is left.
            k.AS_Execute("Escribir", "uno", ref Params, ref OwnerData);
            int RecsOut;
            Assert.Equal("dos", Leer(k, "Escribir", ref Params, out RecsOut));
        }

        [Fact]
        public void LlamadasDeAplicacion()
        {
            var k = Conectar();
            object pDataOUT;
            Assert.Equal(2, k.Generic(new object[] { "a", 1 }, out pDataOUT));
            Assert.Equal(new object[] { "a", 1, "ana" }, pDataOUT);
            // The stub returns the element count and echoes the input plus the session user, so
            // DBNull.Value is expected to arrive as one element read back as "".
            Assert.Equal(1, k.Generic(DBNull.Value, out pDataOUT));
            Assert.Equal(new object[] { "", "ana" }, pDataOUT);

            Assert.InRange(k.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));

            k.ActualizarSalidas("P01");
            k.AsignaEmpresa(new object[] { "E01" });
            // These calls return nothing, so their effect is checked in the stub's console output.
            Assert.Contains("programa=P01", servidor.Salida.ToString());
            Assert.Contains("empresa=E01", servidor.Salida.ToString());

            k.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "-x", "A", "ana", out pDataOUT);
            Assert.Equal(new object[] { "P01 -x", "P02 -x" }, pDataOUT);

            Assert.Equal(3, k.GenerarRMT(new object[] { 1, 2, 3 }));

            string pStError;
            Assert.Equal(0, k.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            Assert.Equal(new object[] { "select 1" }, pDataOUT);
            Assert.Equal("", pStError);
        }

        [Fact]
        public void Reconexion_SoloEnLasOperacionesQueReconectan()
        {
            // Cada canal falla una sola vez como caida de conexion; despues Mono da IOException.
            var k = Conectar();
            // Opened before any restart, each of these makes a single call after a restart, so the
            // failure seen is its channel's first.
            var sinReconexion = new[] { Conectar(), Conectar() };
            Escribir(k, "Reconectar", "uno");
            int RecsOut;
            object Params = DBNull.Value;
            object pDataOUT;
            string pStError;

            servidor.Reiniciar();
            // The restart lost the session's login, so this read succeeding means KNmEstmi
            // reconnected and logged in again.
            Assert.Equal("uno", Leer(k, "Reconectar", ref Params, out RecsOut));
            Assert.Throws<COMException>(() => sinReconexion[0].Generic(new object[] { "a" }, out pDataOUT));

            servidor.Reiniciar();
            Assert.Equal(0, k.EjecutarSQL(new object[] { "select 1" }, out pDataOUT, out pStError));
            Assert.Throws<COMException>(() => sinReconexion[1].AS_Execute("Reconectar", "uno", ref Params, ref OwnerData));
        }

        [Fact]
        public void FalloDelServicio_LlegaComoCOMException()
        {
            var k = Conectar();
            // The stub's fault for an unknown provider is expected as a COMException carrying its
            // text.
            var ex = Assert.Throws<COMException>(() => k.AS_GetParams("NoExiste", ref OwnerData));
            Assert.Contains("Proveedor desconocido: NoExiste", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            var k = Conectar();
            k.Dispose();
            object pDataOUT;
            Assert.Throws<COMException>(() => k.Generic(new object[] { "a" }, out pDataOUT));
        }
    }
}
