namespace KNmAdserBD.Tests
{
    using System;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.ServiceModel;
    using KNmAdserServer;
    using Xunit;

    /// <summary>
    /// Each test drives KNmAdser against the stand-in application server hosted in-process on a
    /// port of its own; the tests share the console, so they stay in this one class.
    /// </summary>
    public class KNmAdserTests : IDisposable
    {
        private readonly int port = PuertoLibre();
        private readonly TextWriter consola = Console.Out;
        private readonly StringWriter salida = new StringWriter();
        private readonly KNmAdser adser = new KNmAdser();
        private ServiceHost host;

        public KNmAdserTests()
        {
            host = KNmAdserWCF.Iniciar(port);
            Console.SetOut(salida);
            adser.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            Console.SetOut(consola);
            adser.Dispose();
            host.Abort();
        }

        private static int PuertoLibre()
        {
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
            Assert.Equal("ana", ((object[])datos)[0]);
        }
    }
}
