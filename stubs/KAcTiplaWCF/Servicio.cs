// Stand-in del servidor de aplicaciones: hospeda el servicio KAcTiplaWCF por net.tcp en localhost
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;

using KAcTiplaBD.ServiceReference;

namespace KAcTiplaWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKAcTiplaWCF
    {
        //Registros aplicados por proveedor, comunes a todas las sesiones
        static Dictionary<string, List<string>> Registros = new Dictionary<string, List<string>>();

        string Usuario;
        string Empresa = "";

        static void Main(string[] args)
        {
            ServiceHost host = Abrir(int.Parse(args[0]));
            Console.WriteLine("Escuchando en " + host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Abrir(int Puerto)
        {
            ServiceHost host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKAcTiplaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + Puerto + "/KAcTiplaWCF");
            host.Open();
            return host;
        }

        //Toda operacion fuera del login exige una sesion iniciada
        void Sesion()
        {
            if (Usuario == null)
                throw new FaultException("No se ha iniciado sesion");
        }

        //Lo recibido junto con el usuario y la empresa de la sesion
        object[] Respuesta(object[] pDataIN)
        {
            return new object[] { Usuario, Empresa }.Concat(pDataIN).ToArray();
        }

        static string Texto(object[] Datos)
        {
            return Datos.Length + ":" + string.Join(",", Datos);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = (pDataIN != null && pDataIN.Length > 0) ? Convert.ToString(pDataIN[0]) : "";
            pDataOUT = new object[0];
            pStError = "";
            if (usuario == "")
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            Usuario = usuario;
            pDataOUT = new object[] { Usuario };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Sesion();
            lock (Registros)
            {
                if (!Registros.ContainsKey(ProviderName))
                    Registros[ProviderName] = new List<string>();
                Registros[ProviderName].Add(Convert.ToString(Delta));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Sesion();
            List<string> lista;
            lock (Registros)
            {
                if (!Registros.TryGetValue(ProviderName, out lista))
                    lista = new List<string>();
                lista = lista.Where(r => r.Contains(CommandText)).Take(Count).ToList();
            }
            RecsOut = lista.Count;
            OwnerData = Texto(Params);
            return string.Join("\n", lista);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Sesion();
            return ProviderName + " " + Texto(Data);
        }

        public object AS_GetProviderNames()
        {
            Sesion();
            lock (Registros)
            {
                return string.Join(",", Registros.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Sesion();
            OwnerData = Usuario;
            return ProviderName + "@" + Empresa;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Sesion();
            OwnerData = Usuario;
            return ProviderName + " " + Row + " " + RequestType;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Sesion();
            Params = ProviderName + " " + CommandText + " " + Params;
            OwnerData = Usuario;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = Respuesta(pDataIN);
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Sesion();
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Sesion();
            Console.WriteLine("Salida del programa " + pStCodProg + " del usuario " + Usuario);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Sesion();
            pDataOUT = pArrPrograma.Select(p => (object)(Empresa + "/" + pStTipUsua + "/" + pStCodUsua + "/" + p + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Sesion();
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Sesion();
            Empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Sesion();
            pDataOUT = Respuesta(pDataIN);
            pStError = "";
            return pDataIN.Length;
        }
    }
}
