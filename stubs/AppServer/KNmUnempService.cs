// Stand-in for the payroll application server behind IKNmUnempWCF, a whole back end that can't be
// had here. It runs no SQL and keeps no payroll data: each answer is computed from what the call
// carries, and what the void operations receive is kept in Received and printed on the console.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmUnempBD.ServiceReference;

namespace AppServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmUnempService : IKNmUnempWCF
    {
        public static readonly List<string> Received = new List<string>();
        static readonly Dictionary<string, byte[]> Providers = new Dictionary<string, byte[]>();
        string user, company = "";

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmUnempService));
            host.AddServiceEndpoint(typeof(IKNmUnempWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmUnempWCF");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]));
            Console.WriteLine("Listening at " + host.Description.Endpoints[0].Address.Uri);
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        void LoggedIn()
        {
            if (user == null)
                throw new FaultException("No user has logged in on this session");
        }

        static void Record(string what, string value)
        {
            if (string.IsNullOrEmpty(value))
                throw new FaultException(what + " received nothing");
            lock (Received)
                Received.Add(what + " " + value);
            Console.WriteLine(what + " " + value);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            pDataOUT = new object[0];
            pStError = "";
            string name = pDataIN[0] as string;
            if (string.IsNullOrEmpty(name))
            {
                pStError = "A user is required";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user, DateTime.Now };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = new object[0];
            if (string.IsNullOrEmpty(pDataIN[0] as string))
                return 0;
            pDataOUT = new object[] { pDataIN[0] + "(" + string.Join(",", pDataIN.Skip(1)) + ")", user, company };
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            LoggedIn();
            return DateTime.Now;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            LoggedIn();
            Record("AsignaEmpresa", pDataIN[0] as string);
            company = (string)pDataIN[0];
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            LoggedIn();
            Record("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            LoggedIn();
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams + " " + pStTipUsua + " " + pStCodUsua)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            LoggedIn();
            if (pDataIN.Length == 0)
                throw new FaultException("GenerarRMT received no data");
            return pDataIN.Length;
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            LoggedIn();
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(pDataIN[0] as string))
            {
                pStError = "No statement was given";
                return 1;
            }
            pDataOUT = pDataIN;
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LoggedIn();
            lock (Providers)
                Providers[ProviderName] = (byte[])Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LoggedIn();
            byte[] packet;
            lock (Providers)
                if (!Providers.TryGetValue(ProviderName, out packet))
                    throw new FaultException("Unknown provider " + ProviderName);
            RecsOut = packet.Length;
            return packet;
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LoggedIn();
            return ProviderName + ":" + Data.Length + ":" + string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            LoggedIn();
            lock (Providers)
                return string.Join(",", Providers.Keys.OrderBy(k => k));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LoggedIn();
            return ProviderName + ":" + OwnerData;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LoggedIn();
            return ProviderName + ":" + RequestType + ":" + Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LoggedIn();
            Record("AS_Execute " + ProviderName, CommandText);
        }
    }
}
