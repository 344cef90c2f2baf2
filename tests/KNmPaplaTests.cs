/*
 * Each test opens Servicio on a free loopback port and drives a KNmPapla client pointed at it,
 * checking the values and COM errors the client gives back. The host is opened before the client
 * is set to it, and it is aborted in Dispose. Servicio keeps one static SQLite connection, so
 * tables made by one test stay visible to later tests in the same process.
 */
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmPaplaBD;
using KNmPaplaServer;
using Xunit;

namespace KNmPaplaBD.Tests
{
    /// <summary>
    /// Each test calls KNmPapla as a COM client does, against the stand-in service hosted on a
    /// free loopback port.
    /// </summary>
    public class KNmPaplaTests : IDisposable
    {
        readonly int port;
        ServiceHost host;
        readonly KNmPapla papla = new KNmPapla();

        public KNmPaplaTests()
        {
            // Binding to port 0 lets the system choose a free port, and the listener is stopped so
            // that Servicio.Open can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            host = Servicio.Open(port);
            papla.Set_Appserver("localhost", port.ToString());
        }

        public void Dispose()
        {
            host.Abort();
        }

        /// <summary>
        /// On failure the error text is returned as a one-item array, so callers index [0] either
        /// way; for example, Login(new object[] { "" }, 0)[0] is "Falta el nombre del programa".
        /// </summary>
        object[] Login(object datos, int esperado = 1)
        {
            object salida;
            string error;
            Assert.Equal(esperado, papla.ProgramLogin(datos, out salida, out error));
            return esperado == 1 ? (object[])salida : new object[] { error };
        }

        [Fact]
        public void ProgramLogin()
        {
            var salida = Login(new object[] { "Test", "1.0", "" });
            // Servicio answers "usuario", user name, company code, user name, company name, "", S
            // or N for daylight time, and the list separator.
            Assert.Equal(8, salida.Length);
            Assert.Equal("usuario", salida[0]);
            Assert.Equal(Environment.UserName, salida[1]);
            Assert.Contains(salida[6], new[] { "S", "N" });
            Assert.Equal(CultureInfo.CurrentCulture.TextInfo.ListSeparator, salida[7]);
            Assert.Equal("Falta el nombre del programa", Login(new object[] { "" }, 0)[0]);
            Assert.Throws<COMException>(() => Login("Test"));
        }

        [Fact]
        public void AsignaEmpresa()
        {
            papla.AsignaEmpresa(new object[] { "01", "Empresa" });
            // AsignaEmpresa sets the company for this session only, and the next login returns it
            // at positions 2 and 4.
            var salida = Login(new object[] { "Test", "1.0", "" });
            Assert.Equal("01", salida[2]);
            Assert.Equal("Empresa", salida[4]);
            Assert.Throws<COMException>(() => papla.AsignaEmpresa("01"));
        }

        [Fact]
        public void Generic()
        {
            object salida;
            Assert.Equal(1, papla.Generic(new object[] { 11 }, out salida));
            Assert.Equal(DateTime.Now, (DateTime)((object[])salida)[0], TimeSpan.FromMinutes(1));
            // The two spaces come from the DBNull option converting to an empty string; a bare int
            // is expected to throw InvalidCastException instead.
            Assert.Equal(0, papla.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "Opción  no disponible" }, salida);
            Assert.Throws<InvalidCastException>(() => papla.Generic(11, out salida));
        }

        [Fact]
        public void BuscarFechaServidor()
        {
            Assert.Equal(DateTime.Now, papla.BuscarFechaServidor(), TimeSpan.FromMinutes(1));
            host.Abort();
            // With the host aborted, the call is expected to fail with a COMException carrying the
            // Spanish timeout text.
            var ex = Assert.Throws<COMException>(() => papla.BuscarFechaServidor());
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void ActualizarSalidas()
        {
            papla.ActualizarSalidas("P1");
            var ex = Assert.Throws<COMException>(() => papla.ActualizarSalidas(""));
            Assert.Equal("El código de programa está vacío", ex.Message);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            object salida;
            papla.BuscarPathProgramaArreglo(new object[] { "uno", "dos" }, "", "usuario", "u1", out salida);
            var rutas = (object[])salida;
            Assert.Equal(2, rutas.Length);
            Assert.EndsWith("dos.exe", (string)rutas[1]);
        }

        [Fact]
        public void GenerarRMT()
        {
            // The counter is static and shared by all sessions, so only the step of one between
            // calls is checked, not the starting value.
            var primero = papla.GenerarRMT(new object[] { "dato" });
            Assert.Equal(primero + 1, papla.GenerarRMT(new object[] { "dato" }));
        }

        [Fact]
        public void EjecutarSQL()
        {
            object salida;
            string error;
            Assert.Equal(1, papla.EjecutarSQL(new object[] { "create table sql_t(a)" }, out salida, out error));
            Assert.Equal(1, papla.EjecutarSQL(new object[] { "insert into sql_t values (?)", "x" }, out salida, out error));
            // A statement that returns no columns yields a one-item array with the affected row
            // count, while a query yields one array per row, as in { { "x" } }.
            Assert.Equal(new object[] { 1 }, salida);
            Assert.Equal(1, papla.EjecutarSQL(new object[] { "select a from sql_t" }, out salida, out error));
            Assert.Equal(new object[] { new object[] { "x" } }, salida);
            Assert.Equal(0, papla.EjecutarSQL(new object[] { "selec 1" }, out salida, out error));
            Assert.Contains("syntax error", error);
        }

        [Fact]
        public void Proveedores()
        {
            object nada = null, owner = null, nombre = "uno";
            papla.AS_Execute("p", "create table p(id integer primary key, nombre text not null)", ref nada, ref owner);
            // AS_Execute binds its single Params value to the one ? parameter.
            papla.AS_Execute("p", "insert into p(nombre) values (?)", ref nombre, ref owner);
            Assert.Contains("p", ((string)papla.AS_GetProviderNames()).Split(','));
            Assert.Equal("id,nombre", papla.AS_GetParams("p", ref owner));

            object parametros = DBNull.Value;
            int filas;
            // A Count of -1 keeps every row, since Servicio trims rows only when Count is zero or
            // more.
            var xml = (string)papla.AS_GetRecords("p", -1, out filas, 0, null, ref parametros, ref owner);
            Assert.Equal(1, filas);
            Assert.Contains("<nombre>uno</nombre>", xml);
            Assert.Equal("", parametros);
            Assert.Contains("<nombre>uno</nombre>", (string)papla.AS_RowRequest("p", 1, 0, ref owner));
            Assert.Equal("uno", papla.AS_DataRequest("p", new object[] { "select nombre from p where id = ?", 1 }));

            int errores;
            var delta = papla.AS_GetRecords("p", -1, out filas, 0, "select 'dos' as nombre", ref parametros, ref owner);
            // The delta carries only nombre, so id is assigned on insert; a run without errors is
            // expected to come back as DBNull, and count(*) reads as a long.
            Assert.Equal(DBNull.Value, papla.AS_ApplyUpdates("p", delta, 0, out errores, ref owner));
            Assert.Equal(0, errores);
            Assert.Equal(2L, papla.AS_DataRequest("p", new object[] { "select count(*) from p" }));
            delta = papla.AS_GetRecords("p", -1, out filas, 0, "select 1 as id, 'tres' as nombre", ref parametros, ref owner);
            // id 1 already exists, so the insert fails; MaxErrors 0 stops the loop only once the
            // errors exceed zero, so one error is counted.
            papla.AS_ApplyUpdates("p", delta, 0, out errores, ref owner);
            Assert.Equal(1, errores);

            var ex = Assert.Throws<COMException>(() => papla.AS_Execute("p", "selec 1", ref nada, ref owner));
            Assert.Contains("syntax error", ex.Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            papla.Dispose();
            Assert.Throws<COMException>(() => papla.BuscarFechaServidor());
        }

        [Fact]
        public void Reconecta_RepiteElLogin()
        {
            Login(new object[] { "Test", "1.0", "" });
            // The private channel field is read by reflection so the test can check afterwards
            // that the first channel ends up closed.
            var anterior = (IClientChannel)typeof(KNmPapla).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(papla);
            host.Close();
            host = Servicio.Open(port);
            object salida;
            string error;
            Assert.Equal(1, papla.EjecutarSQL(new object[] { "select 7" }, out salida, out error));
            Assert.Equal(new object[] { new object[] { 7L } }, salida);
            Assert.Equal(CommunicationState.Closed, anterior.State);

            // After a failing login, the reconnect is expected to repeat that login, so its error
            // text surfaces from EjecutarSQL as a COMException.
            Login(new object[] { "" }, 0);
            host.Close();
            host = Servicio.Open(port);
            var ex = Assert.Throws<COMException>(() => papla.EjecutarSQL(new object[] { "select 7" }, out salida, out error));
            Assert.Equal("Falta el nombre del programa", ex.Message);
        }
    }
}
