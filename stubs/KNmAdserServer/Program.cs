// Stand-in for the application server, a whole host program that is not rebuilt here: it serves
// IKNmAdserWCF on net.tcp, prints a line per call and answers from what it is sent.
namespace KNmAdserServer
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.ServiceModel;
    using System.Threading;
    using KNmAdserBD.ServiceReference;

    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmAdserWCF : IKNmAdserWCF
    {
        /// <summary>
        /// The providers' values by name, kept for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, object> Proveedores = new ConcurrentDictionary<string, object>();
        private static int sesiones;

        public static void Main(string[] args)
        {
            ServiceHost host = Iniciar(int.Parse(args[0]));
            Console.WriteLine("KNmAdserServer escuchando en " + host.BaseAddresses[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at net.tcp://localhost:PORT/ with the binding the client uses.
        /// </summary>
        public static ServiceHost Iniciar(int port)
        {
            var host = new ServiceHost(typeof(KNmAdserWCF), new Uri("net.tcp://localhost:" + port + "/"));
            host.AddServiceEndpoint(typeof(IKNmAdserWCF), new NetTcpBinding(SecurityMode.None), "");
            host.Open();
            return host;
        }

        private static void Imprimir(string operacion, params object[] args)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", args.Select(Mostrar)) + ")");
        }

        private static string Mostrar(object valor)
        {
            if (valor is object[] arreglo)
            {
                return "{" + string.Join(", ", arreglo.Select(Mostrar)) + "}";
            }
            return valor == null ? "null" : valor is string ? "\"" + valor + "\"" : valor.ToString();
        }

        private static object Leer(string ProviderName)
        {
            object valor;
            if (!Proveedores.TryGetValue(ProviderName, out valor))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return valor;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Imprimir("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Imprimir("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = 1;
            return Leer(ProviderName);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Imprimir("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Imprimir("AS_GetProviderNames");
            return string.Join(",", Proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Imprimir("AS_GetParams", ProviderName, OwnerData);
            return Leer(ProviderName);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Imprimir("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Imprimir("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Proveedores[ProviderName] = CommandText;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("ProgramLogin", (object)pDataIN);
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "Usuario no informado";
                return 1;
            }
            pDataOUT = new object[] { pDataIN[0], Interlocked.Increment(ref sesiones) };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Imprimir("Generic", (object)pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Imprimir("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Imprimir("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Imprimir("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)Path.Combine(Environment.CurrentDirectory, programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Imprimir("GenerarRMT", (object)pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Imprimir("AsignaEmpresa", (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Imprimir("EjecutarSQL", (object)pDataIN);
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pDataOUT = null;
                pStError = "Sentencia SQL vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
