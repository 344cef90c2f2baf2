// Stand-in for the application server: hosts KNmPaplaBD's WCF contract over an SQLite database.
// mono KNmPaplaServer.exe PORT [DATABASE]
using System;
using System.Threading;

namespace KNmPaplaServer
{
    class Program
    {
        static void Main(string[] args)
        {
            Servicio.Open(int.Parse(args[0]), args.Length > 1 ? args[1] : null);
            Console.WriteLine("Listening on port " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
