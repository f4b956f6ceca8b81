// Stand-in for the application server: hosts the service contract IKNmCinctWCF over net.tcp and
// answers each call from what it received, so that KNmCinct can be run and tested here.
using System;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmCinctBD.ServiceReference;

namespace KNmCinctServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmCinctService : IKNmCinctWCF
    {
        private string user;

        public static ServiceHost Open(int port)
        {
            var host = new ServiceHost(typeof(KNmCinctService));
            host.AddServiceEndpoint(typeof(IKNmCinctWCF), new NetTcpBinding(SecurityMode.None),
                                    "net.tcp://localhost:" + port + "/IKNmCinctWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Open(port);
            Console.WriteLine("KNmCinctServer listening on net.tcp://localhost:" + port + "/IKNmCinctWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        private static string Text(object value)
        {
            var items = value as object[];
            if (items != null)
            {
                return "[" + string.Join(", ", items.Select(Text)) + "]";
            }
            return value is string ? "\"" + value + "\"" : value == null ? "null" : value.ToString();
        }

        // Prints the call's line and gives the text that the operations with an object result return.
        private string Call(string operation, bool needsLogin, params object[] args)
        {
            var line = operation + " " + (user ?? "-") + ": " + string.Join(", ", args.Select(Text));
            Console.WriteLine(line);
            if (needsLogin && user == null)
            {
                throw new FaultException(operation + ": no login in this session");
            }
            return line;
        }

        private static object[] Output(string operation, object[] items)
        {
            return new object[] { operation }.Concat(items ?? new object[0]).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Call("AS_ApplyUpdates", true, ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            var text = Call("AS_GetRecords", true, ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return text;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return Call("AS_DataRequest", true, ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            return Call("AS_GetProviderNames", true);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            return Call("AS_GetParams", true, ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            return Call("AS_RowRequest", true, ProviderName, Row, RequestType, OwnerData);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Call("AS_Execute", true, ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            var login = pDataIN != null && pDataIN.Length > 0 ? pDataIN[0] as string : null;
            if (!string.IsNullOrEmpty(login))
            {
                user = login;
            }
            Call("ProgramLogin", false, (object)pDataIN);
            pDataOUT = Output("ProgramLogin", pDataIN);
            pStError = string.IsNullOrEmpty(login) ? "ProgramLogin: no user given" : "";
            return pStError.Length == 0 ? 0 : 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Call("Generic", true, (object)pDataIN);
            pDataOUT = Output("Generic", pDataIN);
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Call("BuscarFechaServidor", true);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Call("ActualizarSalidas", true, pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Call("BuscarPathProgramaArreglo", true, pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = Output("BuscarPathProgramaArreglo", (pArrPrograma ?? new object[0]).Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray());
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Call("GenerarRMT", true, (object)pDataIN);
            return pDataIN == null ? 0 : pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Call("AsignaEmpresa", true, (object)pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            return Status("EjecutarSQL", pDataIN, out pDataOUT, out pStError);
        }

        public int Procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Status("Procesar", pDataIn, out pDataOut, out pStError);
        }

        public int Progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            return Status("Progreso", pDataIn, out pDataOut, out pStError);
        }

        private int Status(string operation, object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Call(operation, true, (object)pDataIn);
            pDataOut = Output(operation, pDataIn);
            pStError = "";
            return 0;
        }
    }
}
