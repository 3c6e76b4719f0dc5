/*
 * Console example of the KAcTipla client. It points the client at the server in args[0] and the
 * service in args[1], then logs in with user args[2] and password args[3]. It prints the server
 * date, applies args[4] as a change to provider "Ejemplo" and prints the records read back.
 */
using System;

using KAcTiplaBD;

namespace Ejemplo
{
    class Program
    {
        //Argumentos: servidor (host:puerto), servicio, usuario, clave y el cambio a aplicar
        static int Main(string[] args)
        {
            KAcTipla tipla = new KAcTipla();
            tipla.Set_Appserver(args[0], args[1]);

            object data_out;
            string error;
            int Resultado = tipla.ProgramLogin(new object[] { args[2], args[3] }, out data_out, out error);
            Console.WriteLine("Login: " + Resultado + " " + error);
            // A result of 1 means the login failed; the client is still disposed before exiting
            // with 1.
            if (Resultado == 1)
            {
                tipla.Dispose();
                return 1;
            }

            Console.WriteLine("Fecha del servidor: " + tipla.BuscarFechaServidor());

            int ErrorCount, RecsOut;
            object OwnerData = null;
            object Params = DBNull.Value;
            tipla.AS_ApplyUpdates("Ejemplo", args[4], 0, out ErrorCount, ref OwnerData);
            Console.WriteLine("Registros: " + tipla.AS_GetRecords("Ejemplo", 100, out RecsOut, 0, null, ref Params, ref OwnerData));

            tipla.Dispose();
            return 0;
        }
    }
}
