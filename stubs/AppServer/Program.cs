// Stand-in for the application server: starts ServicioKNmViaes and runs until Enter.
using System;

namespace AppServer
{
    public static class Program
    {
        /// <summary>
        /// Arguments: the port (8523 by default) and the service's name (KNmViaes by default).
        /// </summary>
        public static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            string nombre = args.Length > 1 ? args[1] : "KNmViaes";
            using (ServicioKNmViaes.Abrir(puerto, nombre))
            {
                Console.WriteLine("Escuchando en net.tcp://127.0.0.1:" + puerto + "/" + nombre + " (Enter para terminar)");
                Console.ReadLine();
            }
        }
    }
}
