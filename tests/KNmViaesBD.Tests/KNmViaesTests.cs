using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using AppServer;
using KNmViaesBD;
using Xunit;

namespace KNmViaesBD.Tests
{
    /// <summary>
    /// Each test opens the stand-in application server on a port of its own and reaches it
    /// through KNmViaes as the Visual Basic host does.
    /// </summary>
    public class KNmViaesTests : IDisposable
    {
        private static int ultimoPuerto = 18600;
        /// <summary>
        /// Runs once per test instance, so the first test gets 18601, the next 18602, and no two
        /// hosts share an address.
        /// </summary>
        private readonly int puerto = ++ultimoPuerto;
        private ServiceHost host;
        /// <summary>
        /// A test's calls share one server session, which is why AsignaEmpresa's company shows up
        /// in a later Generic.
        /// </summary>
        private readonly KNmViaes kn = new KNmViaes();
        private object owner;
        private object datos;
        private string error;

        public KNmViaesTests()
        {
            host = ServicioKNmViaes.Abrir(puerto, "KNmViaes");
        }

        public void Dispose()
        {
            // Abort tears the host down at once instead of waiting on open sessions the way Close
            // does.
            host.Abort();
        }

        private void Conectar()
        {
            kn.Set_Appserver("127.0.0.1:" + puerto, "KNmViaes");
            Assert.Equal(0, kn.ProgramLogin(new object[] { "ana", "clave" }, out datos, out error));
        }

        /// <summary>
        /// Closes the server and opens it again on the same address: the session is lost.
        /// </summary>
        private void PerderSesion()
        {
            // Closing drops each per-session ServicioKNmViaes with its user, company and packets;
            // kn's next call meets a fresh instance whose usuario is null.
            host.Close();
            host = ServicioKNmViaes.Abrir(puerto, "KNmViaes");
        }

        private object GetRecords(string proveedor, object parametros)
        {
            int registros;
            object paquete = kn.AS_GetRecords(proveedor, -1, out registros, 0, null, ref parametros, ref owner);
            Assert.Equal(1, registros);
            Assert.Equal("", parametros);
            return paquete;
        }

        private static string Imprime(Action llamada)
        {
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // SetOut swaps the process-wide writer, so the in-process server's lines land in
            // salida; finally puts the real console back even if llamada throws.
            Console.SetOut(salida);
            try
            {
                llamada();
            }
            finally
            {
                Console.SetOut(consola);
            }
            return salida.ToString();
        }

        [Fact]
        public void LlamadaAntesDeSetAppserver_LanzaCOMException()
        {
            // kn has no address yet, so even a call with no arguments fails.
            Assert.Throws<COMException>(() => kn.BuscarFechaServidor());
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuario_OElTextoDelRechazo()
        {
            Conectar();
            Assert.Equal("ana", ((object[])datos)[0]);
            Assert.Equal("", error);

            Assert.Equal(1, kn.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            Assert.Null(datos);
            Assert.Equal("Usuario o clave no válidos", error);
        }

        [Fact]
        public void Generic_DevuelveCuantosYLaEmpresaPrimero()
        {
            Conectar();
            kn.AsignaEmpresa(new object[] { "07" });
            Assert.Equal(2, kn.Generic(new object[] { "a", "b" }, out datos));
            Assert.Equal(new object[] { "07", "a", "b" }, datos);
            // A Null variant is sent as { "" }.
            Assert.Equal(1, kn.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "07", "" }, datos);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaFechaDelServidor()
        {
            Conectar();
            // Server and test share a clock in-process, so a five-second window is enough.
            Assert.InRange(kn.BuscarFechaServidor(), DateTime.Now.AddSeconds(-5), DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidor()
        {
            Conectar();
            // ActualizarSalidas returns nothing, so the line Entrada prints is the only evidence
            // that the call arrived.
            Assert.Contains("ActualizarSalidas NMPRG01", Imprime(() => kn.ActualizarSalidas("NMPRG01")));
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            Conectar();
            kn.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "-p", "A", "ana", out datos);
            // Each path is built as type/user/program.exe followed by the parameters.
            Assert.Equal(new object[] { "A/ana/NM01.exe -p", "A/ana/NM02.exe -p" }, datos);
        }

        [Fact]
        public void GenerarRMT_DevuelveElCodigoDelServidor()
        {
            Conectar();
            Assert.Equal(3, kn.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void EjecutarSQL_DevuelveCodigoDatosYError()
        {
            Conectar();
            Assert.Equal(0, kn.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "SELECT 1" }, datos);
            Assert.Null(error);

            Assert.Equal(1, kn.EjecutarSQL(new object[] { "" }, out datos, out error));
            Assert.Equal("La sentencia SQL está vacía", error);
        }

        [Fact]
        public void AS_ApplyUpdatesYGetRecords_DevuelvenElPaqueteGuardado()
        {
            Conectar();
            int errores;
            // A null result comes back as DBNull.Value.
            Assert.Equal(DBNull.Value, kn.AS_ApplyUpdates("dspA", "<DATAPACKET/>", -1, out errores, ref owner));
            Assert.Equal(0, errores);
            // A scalar Params is wrapped into an array and handed back as "".
            Assert.Equal("<DATAPACKET/>", GetRecords("dspA", "abc"));
            // DBNull as Params also comes back as "".
            Assert.Equal("<DATAPACKET/>", GetRecords("dspA", DBNull.Value));
            // Only dspA has been stored, so the comma-joined list is that single name.
            Assert.Equal("dspA", kn.AS_GetProviderNames());
        }

        [Fact]
        public void AS_ExecuteYGetParams_DevuelvenLosParametrosGuardados()
        {
            Conectar();
            object parametros = "p1";
            kn.AS_Execute("dspA", "EXEC", ref parametros, ref owner);
            // AS_Execute stores Params under the provider name, and AS_GetParams reads it back.
            Assert.Equal("p1", kn.AS_GetParams("dspA", ref owner));
        }

        [Fact]
        public void AS_DataRequestYRowRequest_DevuelvenLoQueCalculaElServidor()
        {
            Conectar();
            Assert.Equal("a,b", kn.AS_DataRequest("dspA", new object[] { "a", "b" }));
            // The Null variant arrives as {""}, which joins to "".
            Assert.Equal("", kn.AS_DataRequest("dspA", DBNull.Value));
            // A plain string is not an array, and this call lets the cast failure through as
            // InvalidCastException rather than a COMException.
            Assert.Throws<InvalidCastException>(() => kn.AS_DataRequest("dspA", "a"));
            Assert.Equal("fila", kn.AS_RowRequest("dspA", "fila", 0, ref owner));
        }

        [Fact]
        public void SesionPerdida_ReconectaYEntraDeNuevo()
        {
            Conectar();
            // Mono reports a lost session as a timeout. The new session has no packets, so the
            // retry's fault reaches the caller unwrapped.
            PerderSesion();
            // ThrowsAny also accepts types derived from FaultException.
            FaultException ex = Assert.ThrowsAny<FaultException>(() => GetRecords("dspA", DBNull.Value));
            Assert.Equal("unknown provider: dspA", ex.Message);
        }

        [Fact]
        public void SesionPerdida_SinReconexionOConLoginRechazado_LanzaCOMException()
        {
            Conectar();
            PerderSesion();
            // After the lost session, Generic fails with the inactivity text instead of being
            // retried.
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => kn.Generic(DBNull.Value, out datos)).Message);
            // The host logs in again, as the message asks.
            Conectar();
            PerderSesion();
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => kn.BuscarFechaServidor()).Message);

            Conectar();
            Assert.Equal(1, kn.ProgramLogin(new object[] { "ana", "" }, out datos, out error));
            PerderSesion();
            Assert.Equal("Usuario o clave no válidos", Assert.Throws<COMException>(() => GetRecords("dspA", DBNull.Value)).Message);
        }

        [Fact]
        public void Timeout_NoReenviaCambiosNiSentencias()
        {
            int errores;
            Conectar();
            PerderSesion();
            Assert.EndsWith("El tiempo de inactividad ha sido superado, por favor ingrese nuevamente", Assert.Throws<COMException>(() => kn.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error)).Message);
            Conectar();
            PerderSesion();
            // An empty capture means the server printed no line at all, so neither the update nor
            // a fresh login reached it.
            Assert.Equal("", Imprime(() => Assert.Throws<COMException>(() => kn.AS_ApplyUpdates("dspA", "<DATAPACKET/>", -1, out errores, ref owner))));
        }

        [Fact]
        public void ErroresDelServidor_LleganComoCOMExceptionConSuTexto()
        {
            kn.Set_Appserver("127.0.0.1:" + puerto, "KNmViaes");
            Assert.Equal("La sesión no tiene login", Assert.Throws<COMException>(() => kn.GenerarRMT(new object[0])).Message);
            Conectar();
            Assert.Equal("unknown provider: dspX", Assert.Throws<COMException>(() => GetRecords("dspX", DBNull.Value)).Message);
        }

        [Fact]
        public void EntradaQueNoEsArreglo_LanzaCOMException()
        {
            Conectar();
            // Passing a scalar where an array is expected is rejected as a COMException for each
            // of these three calls.
            Assert.Throws<COMException>(() => kn.ProgramLogin("ana", out datos, out error));
            Assert.Throws<COMException>(() => kn.GenerarRMT("a"));
            Assert.Throws<COMException>(() => kn.EjecutarSQL("a", out datos, out error));
        }

        [Fact]
        public void Dispose_CierraElCanal_YNadaAntesDeSetAppserver()
        {
            // Disposing an instance that never got an address must not throw.
            new KNmViaes().Dispose();
            Conectar();
            kn.Dispose();
            // After Dispose, a call fails with a COMException whose message names
            // ObjectDisposedException.
            Assert.Contains("ObjectDisposedException", Assert.Throws<COMException>(() => kn.BuscarFechaServidor()).Message);
        }
    }
}
