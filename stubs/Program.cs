// Starts the stand-ins for SQL Server and for TCMB's rate server on 127.0.0.1, and runs until stopped.
using System;
using System.Threading;

namespace Stubs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int sqlPort = args.Length > 0 ? int.Parse(args[0]) : 1433;
            int kurPort = args.Length > 1 ? int.Parse(args[1]) : 8081;

            new SqlServerStandIn().Start(sqlPort);
            new KurServer().Start(kurPort);
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:" + sqlPort + ", rate server stand-in on 127.0.0.1:" + kurPort);

            Thread.Sleep(Timeout.Infinite);
        }
    }
}
