/*
 * Command-line client that takes host, port, user and key, points KNmEstmi at that application
 * server and logs in. It then writes one record, "0001 " followed by the user, to provider
 * Clientes and prints every record read back from it. Failures from the service are expected as
 * COMException, and the using block disposes the client either way.
 */
using System;
using System.Runtime.InteropServices;
using KNmEstmiBD;

namespace Example
{
    /// <summary>
    /// La parte del cliente: Example host puerto usuario clave
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var server = new KNmEstmi())
            {
                try
                {
                    server.Set_Appserver(args[0], args[1]);
                    object p_data_out;
                    string p_txtError;
                    int retorno = server.ProgramLogin(new object[] { args[2], args[3] }, out p_data_out, out p_txtError);
                    Console.WriteLine("ProgramLogin: " + retorno + " " + p_txtError);

                    int ErrorCount, RecsOut;
                    object OwnerData = null;
                    object Params = DBNull.Value;
                    server.AS_ApplyUpdates("Clientes", "0001 " + args[2], 0, out ErrorCount, ref OwnerData);
                    object Data = server.AS_GetRecords("Clientes", 0, out RecsOut, 0, null, ref Params, ref OwnerData);
                    Console.WriteLine("AS_GetRecords (" + RecsOut + "):\n" + Data);
                }
                catch (COMException ex)
                {
                    Console.WriteLine("COMException: " + ex.Message);
                }
            }
        }
    }
}
