/*
 * Runs one session against the application server through KNmViaes, with the server, service, user
 * and password taken from the arguments, and prints each call's result. Set_Appserver and then a
 * successful ProgramLogin have to come first. After that come AsignaEmpresa, the server date,
 * Generic, an AS_ApplyUpdates followed by AS_GetRecords, and EjecutarSQL. A COMException from any
 * of them is printed and ends the run, and kn is disposed in every case.
 */
using System;
using System.Runtime.InteropServices;
using KNmViaesBD;

namespace Cliente
{
    /// <summary>
    /// Does the Visual Basic host's part: creates KNmViaes, logs in and makes its usual calls.
    /// Arguments: server (host:port), service name, user, password.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            KNmViaes kn = new KNmViaes();
            try
            {
                // With fewer than four arguments this throws IndexOutOfRangeException, which the
                // catch does not take, though finally still disposes kn.
                kn.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int codigo = kn.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + codigo + " " + Texto(datos) + " " + error);
                // A result of 1 is a refused login, with the reason in error; returning here still
                // runs the finally block.
                if (codigo == 1)
                {
                    return;
                }

                kn.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("BuscarFechaServidor: " + kn.BuscarFechaServidor());
                codigo = kn.Generic(DBNull.Value, out datos);
                Console.WriteLine("Generic: " + codigo + " " + Texto(datos));

                object owner = null;
                object parametros = DBNull.Value;
                int errores;
                int registros;
                kn.AS_ApplyUpdates("dspEmpleados", "<DATAPACKET Version=\"2.0\"><ROWDATA><ROW CODIGO=\"1\"/></ROWDATA></DATAPACKET>", -1, out errores, ref owner);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
                object paquete = kn.AS_GetRecords("dspEmpleados", -1, out registros, 0, null, ref parametros, ref owner);
                Console.WriteLine("AS_GetRecords: " + registros + " " + paquete);

                codigo = kn.EjecutarSQL(new object[] { "UPDATE EMPLEADOS SET ACTIVO = 1" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + codigo + " " + Texto(datos) + " " + error);
            }
            catch (COMException ex)
            {
                Console.WriteLine("COMException: " + ex.Message);
            }
            finally
            {
                kn.Dispose();
            }
        }

        private static string Texto(object valor)
        {
            // Arrays print as "{a, b}"; a null valor gives "" through Convert.ToString, and nested
            // arrays print as their type name.
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo) + "}";
        }
    }
}
