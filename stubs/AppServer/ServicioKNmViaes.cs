// Stand-in for the application server: a small in-memory service for the session contract
// IKNmViaesWCF. Its replies are computed from each call's inputs and the session's state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmViaesBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance per session. Every call but ProgramLogin needs the session to have logged in.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmViaes : IKNmViaesWCF
    {
        private string usuario;
        private object empresa;
        private readonly List<string> salidas = new List<string>();
        /// <summary>
        /// Data packet of each provider, and the parameters AS_Execute stored for it.
        /// </summary>
        private readonly Dictionary<string, object> paquetes = new Dictionary<string, object>();
        private readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        /// <summary>
        /// Opens the service at net.tcp://127.0.0.1:{puerto}/{nombre}.
        /// </summary>
        public static ServiceHost Abrir(int puerto, string nombre)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKNmViaes));
            host.AddServiceEndpoint(typeof(IKNmViaesWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + puerto + "/" + nombre);
            host.Open();
            return host;
        }

        /// <summary>
        /// Prints the operation and its inputs, and refuses a session that has not logged in.
        /// </summary>
        private void Entrada(string operacion, params object[] entradas)
        {
            Console.WriteLine(operacion + " " + string.Join(" | ", entradas.Select(Texto)));
            if (operacion != "ProgramLogin" && usuario == null)
            {
                throw new FaultException("La sesión no tiene login");
            }
        }

        private static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo.Select(Texto)) + "}";
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Entrada("ProgramLogin", pDataIN);
            string usuarioIn = pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            string clave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (usuarioIn == "" || clave == "")
            {
                pDataOUT = null;
                pStError = "Usuario o clave no válidos";
                return 1;
            }
            usuario = usuarioIn;
            pDataOUT = new object[] { usuario, OperationContext.Current.SessionId };
            pStError = "";
            return 0;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Entrada("AsignaEmpresa", pDataIN);
            empresa = pDataIN[0];
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Entrada("Generic", pDataIN);
            pDataOUT = new[] { empresa }.Concat(pDataIN).ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Entrada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Entrada("ActualizarSalidas", pStCodProg);
            salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Entrada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Entrada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Entrada("EjecutarSQL", pDataIN);
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = null;
                pStError = "La sentencia SQL está vacía";
                return 1;
            }
            pDataOUT = pDataIN;
            pStError = null;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Entrada("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Entrada("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            object paquete;
            if (!paquetes.TryGetValue(ProviderName, out paquete))
            {
                throw new FaultException("unknown provider: " + ProviderName);
            }
            RecsOut = 1;
            return paquete;
        }

        public object AS_GetProviderNames()
        {
            Entrada("AS_GetProviderNames");
            return string.Join(",", paquetes.Keys);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Entrada("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Entrada("AS_Execute", ProviderName, CommandText, Params);
            parametros[ProviderName] = Params;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Entrada("AS_GetParams", ProviderName);
            object valor;
            parametros.TryGetValue(ProviderName, out valor);
            return valor;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Entrada("AS_RowRequest", ProviderName, Row, RequestType);
            return Row;
        }
    }
}
