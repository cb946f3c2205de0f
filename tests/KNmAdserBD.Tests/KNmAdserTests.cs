/*
 * Tests KNmAdser against KNmAdserWCF. Each test opens the host on a free loopback port, sends
 * Console output to a StringWriter so the lines the server prints for each call can be asserted,
 * and points the client at that port; Dispose undoes all three. The server's provider dictionary
 * is static, so values stored by one test outlive it, and each test uses provider names of its
 * own. Several tests call Reiniciar to drop the client's session, then check whether the client
 * logs in again with its last user or throws COMException.
 */
namespace KNmAdserBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using KNmAdserServer;
    using Xunit;

    /// <summary>
    /// Each test drives KNmAdser against the stand-in application server hosted in-process on a
    /// port of its own; the tests share the console, so they stay in this one class.
    /// </summary>
    public class KNmAdserTests : IDisposable
    {
        /// <summary>
        /// Field initializers run once per test instance, so every test gets its own port.
        /// </summary>
        private readonly int port = PuertoLibre();
        /// <summary>
        /// Captured before the constructor redirects Console, so Dispose can put the real writer
        /// back.
        /// </summary>
        private readonly TextWriter consola = Console.Out;
        /// <summary>
        /// Collects every call line the server prints during this test; Veces and the Contains
        /// assertions search it.
        /// </summary>
        private readonly StringWriter salida = new StringWriter();
        private readonly KNmAdser adser = new KNmAdser();
        /// <summary>
        /// Not readonly because Reiniciar and the Set_Appserver test replace the host.
        /// </summary>
        private ServiceHost host;

        public KNmAdserTests()
        {
            host = KNmAdserWCF.Iniciar(port);
            // Redirected after the host opens; from here on, each Imprimir call on the server
            // writes into salida.
            Console.SetOut(salida);
            adser.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            // Console is restored before the client and host are released, so output from later
            // tests is not written into this test's writer.
            Console.SetOut(consola);
            adser.Dispose();
            // Abort closes the host at once, without waiting for open sessions to end.
            host.Abort();
        }

        /// <summary>
        /// Closes the stand-in's host and opens it again on the same port, which drops every
        /// session it had.
        /// </summary>
        private void Reiniciar()
        {
            host.Close();
            // Same port, but the new host has none of the old sessions, so the client's existing
            // channel no longer has a live session.
            host = KNmAdserWCF.Iniciar(port);
        }

        private void Login(string usuario)
        {
            object datos;
            string error;
            // The result is ignored; the call only leaves a login that later reconnection tests
            // depend on. An empty user gets code 1 and "Usuario no informado" from the server.
            adser.ProgramLogin(new object[] { usuario, "clave" }, out datos, out error);
        }

        /// <summary>
        /// How many times the stand-in has printed the text.
        /// </summary>
        private int Veces(string texto)
        {
            // Counts the pieces left by splitting, minus one: "xAyA" split on "A" gives three
            // pieces, so two occurrences; absent text gives one piece, so zero.
            return salida.ToString().Split(new[] { texto }, StringSplitOptions.None).Length - 1;
        }

        private static int PuertoLibre()
        {
            // Port 0 makes the operating system pick a free port; stopping the listener releases
            // it for Iniciar.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int puerto = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return puerto;
        }

        [Fact]
        public void ProgramLogin_DevuelveCeroYElUsuario()
        {
            object datos;
            string error;
            Assert.Equal(0, adser.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            // The server returns the user as element 0 and a session counter as element 1.
            Assert.Equal("ana", ((object[])datos)[0]);
        }

        [Fact]
        public void Set_Appserver_ConstruyeElCanalAlServidorYPuertoDados()
        {
            // With the old host closed, the Generic call below succeeds only if Set_Appserver
            // built a new channel to the other port.
            host.Close();
            int otro = PuertoLibre();
            host = KNmAdserWCF.Iniciar(otro);
            adser.Set_Appserver("localhost", otro.ToString());
            object datos;
            // Generic returns the length of pDataIN, so a one-element array gives 1.
            Assert.Equal(1, adser.Generic(new object[] { "x" }, out datos));
        }

        [Fact]
        public void ProgramLogin_SesionCaida_DevuelveUnoConElErrorSinLanzar()
        {
            Login("ana");
            Reiniciar();
            object datos;
            string error;
            // After the restart, the login is expected to return code 1 with an error text and
            // datos set to the integer 0, not to throw.
            Assert.Equal(1, adser.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.Equal(0, datos);
        }

        [Fact]
        public void Generic_DevuelveLosDatosYConvierteDBNull()
        {
            object datos;
            Assert.Equal(2, adser.Generic(new object[] { "a", 7 }, out datos));
            Assert.Equal(new object[] { "a", 7 }, (object[])datos);
            // The expected {""} and length 1 show that DBNull is sent as a one-element array
            // holding an empty string, which the server echoes.
            Assert.Equal(1, adser.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            // The server answers with its own DateTime.Now, so a minute either way allows for the
            // round trip.
            Assert.InRange(adser.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            adser.ActualizarSalidas("P01");
            // Mostrar quotes string arguments, so the line reads ActualizarSalidas("P01").
            Assert.Contains("ActualizarSalidas(\"P01\")", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            object datos;
            adser.BuscarPathProgramaArreglo(new object[] { "P01", "P02" }, "", "U", "ana", out datos);
            // The server runs in this process, so its current directory matches the test's; index
            // 1 is the path for P02.
            Assert.Equal(Path.Combine(Environment.CurrentDirectory, "P02.exe"), ((object[])datos)[1]);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            Assert.Equal(3, adser.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AsignaEmpresa_LlegaAlServidorYRechazaLoQueNoEsArreglo()
        {
            adser.AsignaEmpresa(new object[] { "E01" });
            // Mostrar prints arrays in braces with quoted strings.
            Assert.Contains("AsignaEmpresa({\"E01\"})", salida.ToString());
            // Unlike Generic, AsignaEmpresa is expected not to convert DBNull, and the cast
            // failure must reach the caller as a COMException naming InvalidCastException.
            var ex = Assert.Throws<COMException>(() => adser.AsignaEmpresa(DBNull.Value));
            Assert.Contains("System.InvalidCastException", ex.Message);
        }

        [Fact]
        public void EjecutarSQL_DevuelveLosDatosYElError()
        {
            object datos;
            string error;
            Assert.Equal(0, adser.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, (object[])datos);
            // The server rejects an empty first element with code 1 and this message.
            Assert.Equal(1, adser.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("Sentencia SQL vacía", error);
        }

        [Fact]
        public void AS_GetProviderNames_NombraLosProveedores()
        {
            object parametros = null, dueno = null;
            // AS_Execute stores the command text under the provider name, which adds the name to
            // the server's keys. Contains rather than equality, because names stored by other
            // tests remain in the static dictionary.
            adser.AS_Execute("nombres", "x", ref parametros, ref dueno);
            Assert.Contains("nombres", ((string)adser.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_GetRecords_GetParams_RowRequest_LeenElProveedor()
        {
            object parametros = null, dueno = null;
            adser.AS_Execute("lectura", "datos", ref parametros, ref dueno);
            int registros;
            object parametrosLectura = new object[] { "p" };
            // GetRecords and GetParams both return the stored value, with RecsOut fixed at 1;
            // RowRequest echoes the row it is sent.
            Assert.Equal("datos", adser.AS_GetRecords("lectura", -1, out registros, 0, "", ref parametrosLectura, ref dueno));
            Assert.Equal(1, registros);
            Assert.Equal("datos", adser.AS_GetParams("lectura", ref dueno));
            Assert.Equal("fila", adser.AS_RowRequest("lectura", "fila", 0, ref dueno));
        }

        [Fact]
        public void AS_GetRecords_NormalizaParamsYCommandText()
        {
            object parametros = null, dueno = null;
            adser.AS_Execute("normaliza", "x", ref parametros, ref dueno);
            int registros;
            parametros = DBNull.Value;
            adser.AS_GetRecords("normaliza", -1, out registros, 0, null, ref parametros, ref dueno);
            // After the call, Params is expected to hold "" whatever value went in.
            Assert.Equal("", parametros);
            parametros = 5;
            adser.AS_GetRecords("normaliza", -1, out registros, 0, "c", ref parametros, ref dueno);
            Assert.Equal("", parametros);
            // The printed lines show a null CommandText arriving as "", DBNull Params as {""}, and
            // the integer 5 wrapped as {5}.
            Assert.Contains("AS_GetRecords(\"normaliza\", -1, 0, \"\", {\"\"}, null)", salida.ToString());
            Assert.Contains("AS_GetRecords(\"normaliza\", -1, 0, \"c\", {5}, null)", salida.ToString());
        }

        [Fact]
        public void AS_ApplyUpdates_DevuelveDBNullYGuardaElDelta()
        {
            object dueno = null;
            int errores;
            // The server returns null and an error count of 0; the client is expected to return
            // DBNull.Value in place of null.
            Assert.Equal(DBNull.Value, adser.AS_ApplyUpdates("cambios", "delta", 0, out errores, ref dueno));
            Assert.Equal(0, errores);
            int registros;
            object parametros = null;
            // AS_ApplyUpdates stored the delta under "cambios", so GetRecords reads it back.
            Assert.Equal("delta", adser.AS_GetRecords("cambios", -1, out registros, 0, "", ref parametros, ref dueno));
        }

        [Fact]
        public void AS_DataRequest_UneLosDatosYConvierteDBNull()
        {
            Assert.Equal("a,b", adser.AS_DataRequest("pedido", new object[] { "a", "b" }));
            Assert.Equal("", adser.AS_DataRequest("pedido", DBNull.Value));
            // The server joins Data with commas, so the {""} that DBNull becomes joins to "".
            Assert.Contains("AS_DataRequest(\"pedido\", {\"\"})", salida.ToString());
        }

        [Fact]
        public void AS_Execute_GuardaElComandoYNoReintenta()
        {
            Login("ana");
            object parametros = null, dueno = null;
            adser.AS_Execute("ejecuta", "UPDATE", ref parametros, ref dueno);
            Assert.Equal("UPDATE", adser.AS_GetParams("ejecuta", ref dueno));
            Reiniciar();
            // Unlike EjecutarSQL, AS_Execute is expected to throw on the dropped session instead
            // of logging in again.
            Assert.Throws<COMException>(() => adser.AS_Execute("ejecuta", "UPDATE", ref parametros, ref dueno));
            // The single ProgramLogin line is the Login at the start of the test, so no second
            // login was attempted.
            Assert.Equal(1, Veces("ProgramLogin("));
        }

        [Fact]
        public void Errores_FallaDelServicioSoloMensajeYSesionVencida()
        {
            object parametros = null, dueno = null;
            int registros;
            var falla = Assert.Throws<COMException>(() => adser.AS_GetRecords("nunca-guardado", -1, out registros, 0, "", ref parametros, ref dueno));
            // The server's FaultException text is expected as the exact message, with no added
            // detail.
            Assert.Equal("Proveedor desconocido: nunca-guardado", falla.Message);
            Reiniciar();
            object datos;
            var vencida = Assert.Throws<COMException>(() => adser.Generic(new object[] { "a" }, out datos));
            // Without a prior login there is nothing to reconnect with, so the dropped session is
            // expected to surface as this inactivity message.
            Assert.Contains("El tiempo de inactividad ha sido superado", vencida.Message);
        }

        [Fact]
        public void Reconexion_EjecutarSQLVuelveAEntrarConElMismoUsuario()
        {
            Login("ana");
            Reiniciar();
            object datos;
            string error;
            Assert.Equal(0, adser.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // Two login lines: the one at the start of the test and the client's own login again
            // with the same user and password after the restart.
            Assert.Equal(2, Veces("ProgramLogin({\"ana\", \"clave\"})"));
        }

        [Fact]
        public void Reconexion_LoginRechazado_LanzaConElErrorDelLogin()
        {
            Login("");
            Reiniciar();
            object datos;
            string error;
            var ex = Assert.Throws<COMException>(() => adser.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            // The new login fails as the first one did, and the server's error text is expected to
            // become the exception message.
            Assert.Equal("Usuario no informado", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            // Dispose in the test class later disposes adser a second time, so this test also
            // relies on that second call not throwing.
            adser.Dispose();
            object datos;
            Assert.Throws<COMException>(() => adser.Generic(new object[] { "a" }, out datos));
        }
    }
}
