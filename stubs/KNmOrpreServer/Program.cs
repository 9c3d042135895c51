// Stand-in for the application server, which cannot be had here. It serves IKNmOrpreWCF over
// net.tcp and computes every answer from what it is sent, keeping its data in memory while it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmOrpreBD.ServiceReference;

namespace KNmOrpreServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KNmOrpreService : IKNmOrpreWCF
    {
        // Shared by all sessions; each collection is locked while it is used.
        static readonly Dictionary<string, List<string>> Providers = new Dictionary<string, List<string>>();
        static readonly HashSet<string> HtmlPrograms = new HashSet<string>();
        static readonly List<string> SqlLog = new List<string>();
        static int rmt;

        string program;
        string company;

        public static void Main(string[] args)
        {
            Open(int.Parse(args[0]));
            Console.WriteLine("KNmOrpreServer listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KNmOrpreService));
            host.AddServiceEndpoint(typeof(IKNmOrpreWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmOrpreWCF");
            host.Open();
            return host;
        }

        static List<string> Records(string provider)
        {
            List<string> records;
            if (!Providers.TryGetValue(provider, out records))
            {
                Providers[provider] = records = new List<string>();
            }
            return records;
        }

        // The first item as text, or "" when there is none.
        static string First(object[] data)
        {
            return data == null || data.Length == 0 ? "" : Convert.ToString(data[0]);
        }

        static string Lines(IEnumerable<string> records)
        {
            return string.Join("\n", records);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            if (First(pDataIN) == "")
            {
                pDataOUT = new object[0];
                pStError = "No program was given to log in";
                return 1;
            }
            program = First(pDataIN);
            pDataOUT = new object[] { DateTime.Now, program };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            List<string> rejected = new List<string>();
            lock (Providers)
            {
                List<string> records = Records(ProviderName);
                foreach (string record in Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (records.Contains(record)) rejected.Add(record);
                    else records.Add(record);
                }
            }
            ErrorCount = rejected.Count;
            return rejected.Count == 0 ? null : Lines(rejected);
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            List<string> found;
            lock (Providers)
            {
                List<string> records = Records(ProviderName);
                if (records.Count == 0) throw new FaultException("Provider " + ProviderName + " holds no records");
                string[] texts = (Params ?? new object[0]).Select(p => Convert.ToString(p)).ToArray();
                found = records.Where(r => r.Contains(CommandText) && texts.All(r.Contains)).ToList();
            }
            if (Count >= 0) found = found.Take(Count).ToList();
            RecsOut = found.Count;
            return Lines(found);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            return string.Join(",", Data.Select(d => Convert.ToString(d)));
        }

        public object AS_GetProviderNames()
        {
            lock (Providers) return Lines(Providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            lock (Providers) return Records(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            int row = Convert.ToInt32(Row);
            lock (Providers)
            {
                List<string> records = Records(ProviderName);
                if (row < 0 || row >= records.Count) throw new FaultException("Provider " + ProviderName + " has no record " + row);
                return records[row];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            lock (Providers) Params = Records(ProviderName).RemoveAll(r => r.Contains(CommandText));
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            string filter = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            lock (Providers)
            {
                List<string> records = Records(Convert.ToString(pDataIN[0]));
                pDataOUT = records.Where(r => r.Contains(filter)).ToArray<object>();
                return records.Count == 0 ? 1 : 0;
            }
        }

        public DateTime BuscarFechaServidor()
        {
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            if (string.IsNullOrEmpty(pStCodProg)) throw new FaultException("No program code was given");
            lock (HtmlPrograms) HtmlPrograms.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            lock (HtmlPrograms)
            {
                pDataOUT = pArrPrograma.Select(p => (object)(company + "/" + p + (HtmlPrograms.Contains(Convert.ToString(p)) ? ".html" : ".exe"))).ToArray();
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            return Interlocked.Increment(ref rmt);
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string statement = First(pDataIN);
            if (statement == "")
            {
                pDataOUT = new object[0];
                pStError = "No statement was given";
                return 1;
            }
            lock (SqlLog)
            {
                SqlLog.Add(statement);
                pDataOUT = new object[] { SqlLog.Count };
            }
            pStError = "";
            return 0;
        }
    }
}
