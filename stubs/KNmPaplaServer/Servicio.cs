// Stand-in for the application server's service: each operation computes its answer from its
// input, over one SQLite connection shared by all sessions.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KNmPaplaBD.ServiceReference;
using Mono.Data.Sqlite;

namespace KNmPaplaServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class Servicio : IKNmPaplaWCF
    {
        static SqliteConnection Database;
        static int rmt;
        string codigoEmpresa = "", nombreEmpresa = "";

        /// <summary>
        /// Hosts the service on the port. The database (in memory when null) is opened on the
        /// first call and kept by later hosts.
        /// </summary>
        public static ServiceHost Open(int port, string database = null)
        {
            if (Database == null)
            {
                Database = new SqliteConnection("Data Source=" + (database ?? ":memory:"));
                Database.Open();
            }
            var host = new ServiceHost(typeof(Servicio));
            host.AddServiceEndpoint(typeof(IKNmPaplaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKNmPaplaWCF");
            host.Open();
            return host;
        }

        static void Log(string operacion, object argumento)
        {
            var arr = argumento as object[];
            Console.WriteLine(operacion + " " + (arr != null ? string.Join(", ", arr) : argumento));
        }

        static SqliteCommand Comando(string sql, IEnumerable<object> valores)
        {
            var cmd = new SqliteCommand(sql, Database);
            foreach (var valor in valores ?? new object[0])
                cmd.Parameters.Add(new SqliteParameter { Value = valor });
            return cmd;
        }

        static T Sql<T>(Func<T> trabajo)
        {
            try
            {
                lock (Database)
                    return trabajo();
            }
            catch (SqliteException ex)
            {
                throw new FaultException(ex.Message);
            }
        }

        static string Xml(string tabla, string sql, IEnumerable<object> valores, int count, out int filas)
        {
            var dt = new DataTable(tabla);
            using (var reader = Comando(sql, valores).ExecuteReader())
                dt.Load(reader);
            while (count >= 0 && dt.Rows.Count > count)
                dt.Rows.RemoveAt(count);
            filas = dt.Rows.Count;
            var xml = new StringWriter();
            dt.WriteXml(xml, XmlWriteMode.WriteSchema);
            return xml.ToString();
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("ProgramLogin", pDataIN);
            if (pDataIN == null || pDataIN.Length == 0 || string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pDataOUT = new object[0];
                pStError = "Falta el nombre del programa";
                return 0;
            }
            pDataOUT = new object[]
            {
                "usuario", Environment.UserName, codigoEmpresa, Environment.UserName, nombreEmpresa, "",
                TimeZoneInfo.Local.IsDaylightSavingTime(DateTime.Now) ? "S" : "N",
                CultureInfo.CurrentCulture.TextInfo.ListSeparator
            };
            pStError = "";
            return 1;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Log("AsignaEmpresa", pDataIN);
            codigoEmpresa = Convert.ToString(pDataIN[0]);
            nombreEmpresa = Convert.ToString(pDataIN[1]);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Log("Generic", pDataIN);
            var opcion = Convert.ToString(pDataIN[0]);
            if (opcion == "11")
                pDataOUT = new object[] { DateTime.Now };
            else if (opcion == "16")
                pDataOUT = new object[] { Environment.MachineName };
            else
            {
                pDataOUT = new object[] { "Opción " + opcion + " no disponible" };
                return 0;
            }
            return 1;
        }

        public DateTime BuscarFechaServidor()
        {
            Log("BuscarFechaServidor", null);
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Log("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
                throw new FaultException("El código de programa está vacío");
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Log("BuscarPathProgramaArreglo", pArrPrograma);
            pDataOUT = pArrPrograma.Select(p => (object)Path.Combine(Environment.CurrentDirectory, p + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Log("GenerarRMT", pDataIN);
            return pDataIN.Length == 0 ? 0 : Interlocked.Increment(ref rmt);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Log("EjecutarSQL", pDataIN[0]);
            pStError = "";
            try
            {
                lock (Database)
                    using (var reader = Comando((string)pDataIN[0], pDataIN.Skip(1)).ExecuteReader())
                    {
                        var filas = new List<object>();
                        while (reader.Read())
                            filas.Add(Enumerable.Range(0, reader.FieldCount).Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToArray());
                        pDataOUT = reader.FieldCount > 0 ? filas.ToArray() : new object[] { reader.RecordsAffected };
                    }
                return 1;
            }
            catch (SqliteException ex)
            {
                pDataOUT = new object[0];
                pStError = ex.Message;
                return 0;
            }
        }

        public object AS_GetProviderNames()
        {
            Log("AS_GetProviderNames", null);
            return Sql(() =>
            {
                using (var reader = Comando("select name from sqlite_master where type = 'table'", null).ExecuteReader())
                {
                    var nombres = new List<string>();
                    while (reader.Read())
                        nombres.Add(reader.GetString(0));
                    return string.Join(",", nombres);
                }
            });
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Log("AS_GetRecords", ProviderName);
            var sql = string.IsNullOrEmpty(CommandText) ? "select * from " + ProviderName : CommandText;
            var valores = Params;
            int filas = 0;
            var xml = Sql(() => Xml(ProviderName, sql, valores, Count, out filas));
            RecsOut = filas;
            return xml;
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Log("AS_GetParams", ProviderName);
            return Sql(() =>
            {
                using (var reader = Comando("select * from " + ProviderName, null).ExecuteReader())
                    return string.Join(",", Enumerable.Range(0, reader.FieldCount).Select(reader.GetName));
            });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Log("AS_RowRequest", ProviderName);
            int filas;
            return Sql(() => Xml(ProviderName, "select * from " + ProviderName + " where rowid = ?", new[] { Row }, -1, out filas));
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Log("AS_DataRequest", ProviderName);
            var valor = Sql(() => Comando((string)Data[0], Data.Skip(1)).ExecuteScalar());
            return valor is DBNull ? null : valor;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Log("AS_Execute", ProviderName);
            var valores = Params == null ? null : new[] { Params };
            Sql(() => Comando(CommandText, valores).ExecuteNonQuery());
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Log("AS_ApplyUpdates", ProviderName);
            var dt = new DataTable();
            dt.ReadXml(new StringReader((string)Delta));
            var columnas = dt.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToArray();
            var sql = "insert into " + ProviderName + " (" + string.Join(", ", columnas) + ") values (" + string.Join(", ", columnas.Select(c => "?")) + ")";
            var errores = new List<string>();
            foreach (DataRow fila in dt.Rows)
            {
                if (MaxErrors >= 0 && errores.Count > MaxErrors)
                    break;
                try
                {
                    lock (Database)
                        Comando(sql, fila.ItemArray).ExecuteNonQuery();
                }
                catch (SqliteException ex)
                {
                    errores.Add(ex.Message);
                }
            }
            ErrorCount = errores.Count;
            return errores.Count == 0 ? null : string.Join(Environment.NewLine, errores);
        }
    }
}
