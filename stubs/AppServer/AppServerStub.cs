// Stand-in for the application server, which can't be had here: it hosts the library's own
// contract over net.tcp and answers each call from what it is sent, in memory, with no database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmEstmiBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerStub : IAppServerWcf
    {
        //Proveedores compartidos por todas las sesiones: nombre y sus registros de texto
        private static readonly Dictionary<string, List<string>> Proveedores = new Dictionary<string, List<string>>();

        private string g_usuario;
        private string g_programa;
        private string g_empresa;

        public static ServiceHost Abrir(string puerto)
        {
            var host = new ServiceHost(typeof(AppServerStub));
            host.AddServiceEndpoint(typeof(IAppServerWcf), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + puerto + "/" + typeof(IAppServerWcf).Name);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            ServiceHost host = Abrir(args[0]);
            Console.WriteLine("AppServer en el puerto " + args[0] + "; Enter para terminar");
            // Without a console (started in the background) it runs until it is ended.
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        /// <summary>
        /// Una linea por llamada; fuera de una sesion con login solo se admite ProgramLogin.
        /// </summary>
        private void Log(string operacion, params object[] args)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", args) + ") usuario=" + g_usuario);
            if (g_usuario == null && operacion != "ProgramLogin")
            {
                throw new FaultException("La sesion no ha hecho login: " + operacion);
            }
        }

        private static List<string> Proveedor(string ProviderName)
        {
            List<string> registros;
            if (!Proveedores.TryGetValue(ProviderName ?? "", out registros))
            {
                throw new FaultException("Proveedor desconocido: " + ProviderName);
            }
            return registros;
        }

        private static string Texto(object[] datos, int indice)
        {
            return datos != null && datos.Length > indice ? Convert.ToString(datos[indice]) : "";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName, Delta);
            lock (Proveedores)
            {
                if (!Proveedores.ContainsKey(ProviderName))
                {
                    Proveedores[ProviderName] = new List<string>();
                }
                Proveedores[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            string filtro = Texto(Params, 0);
            Log("AS_GetRecords", ProviderName, Count, CommandText, filtro);
            lock (Proveedores)
            {
                var registros = Proveedor(ProviderName).Where(r => r.Contains(filtro));
                if (Count > 0)
                {
                    registros = registros.Take(Count);
                }
                var lista = registros.ToList();
                RecsOut = lista.Count;
                return string.Join("\n", lista);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName, Data == null ? 0 : Data.Length);
            lock (Proveedores)
            {
                Proveedor(ProviderName);
            }
            return string.Join(",", Data ?? new object[0]);
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames");
            lock (Proveedores)
            {
                return string.Join(",", Proveedores.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            lock (Proveedores)
            {
                return Proveedor(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName, Row);
            lock (Proveedores)
            {
                var registros = Proveedor(ProviderName);
                int fila = Convert.ToInt32(Row);
                if (fila < 0 || fila >= registros.Count)
                {
                    throw new FaultException("Fila fuera de rango en " + ProviderName + ": " + Row);
                }
                return registros[fila];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName, CommandText);
            lock (Proveedores)
            {
                Proveedor(ProviderName).RemoveAll(r => r == CommandText);
            }
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = Texto(pDataIN, 0);
            Log("ProgramLogin", usuario);
            pDataOUT = null;
            if (usuario == "" || Texto(pDataIN, 1) == "")
            {
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN.Length);
            pDataOUT = pDataIN.Concat(new object[] { g_usuario }).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
            g_programa = pStCodProg;
            Console.WriteLine("programa=" + g_programa);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma.Length, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(p + " " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", Texto(pDataIN, 0));
            g_empresa = Texto(pDataIN, 0);
            Console.WriteLine("empresa=" + g_empresa);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", Texto(pDataIN, 0));
            pDataOUT = null;
            if (Texto(pDataIN, 0) == "")
            {
                pStError = "No hay sentencia SQL";
                return 1;
            }
            // No hay base de datos detras del stand-in: se devuelve lo recibido
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
