// Stand-in for the SCCM site database server (SQL Server can't be had here): starts the TDS listener
// with the port of App.config (or the first argument) and runs until Ctrl+C.
using System;
using System.Configuration;
using System.Threading;

namespace SqlServerStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var port = int.Parse(args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["Port"] ?? "14330");
            var serverVersion = ConfigurationManager.AppSettings["ServerVersion"] ?? "13.0.5026";

            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };

            using (var listener = new TdsListener(port, serverVersion))
            {
                listener.Start();
                Console.WriteLine("Site database stand-in listening on 127.0.0.1:{0}", listener.Port);
                stopped.WaitOne();
            }
            return 0;
        }
    }
}
