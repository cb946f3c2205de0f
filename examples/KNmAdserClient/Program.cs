/*
 * Points KNmAdser at the server and port in the first two arguments, logs in with the user and
 * password in the next two, prints the login code and error, and asks for the server date only
 * after code 0.
 */
namespace KNmAdserClient
{
    using System;
    using KNmAdserBD;

    /// <summary>
    /// Does a COM caller's part: KNmAdserClient.exe SERVER PORT USER PASSWORD.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var adser = new KNmAdser())
            {
                adser.Set_Appserver(args[0], args[1]);
                object datos;
                string error;
                int respuesta = adser.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error);
                Console.WriteLine("ProgramLogin: " + respuesta + " " + error);
                if (respuesta == 0)
                {
                    Console.WriteLine("BuscarFechaServidor: " + adser.BuscarFechaServidor());
                }
            }
        }
    }
}
