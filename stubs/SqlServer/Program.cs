// Stand-in for SQL Server: console start of the TDS stand-in, `SqlServer.exe [port] [catalogFile] [storeFile]`.
using System;
using System.IO;
using System.Threading;

namespace SqlServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 0;
            var catalog = args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "catalog.xml");
            var store = args.Length > 2 ? args[2] : null;
            var server = new TdsServer(catalog, store);
            Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1,{server.Start(port)}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
