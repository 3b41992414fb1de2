// Stand-in for the studio's backend and the GeoIP web service: runs OGServer.Server on http://127.0.0.1:<port>/ until SIGTERM or Ctrl+C.
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading;

namespace OGServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            int port;
            if (!int.TryParse(Environment.GetEnvironmentVariable("OG_SERVER_PORT"), out port) || port < 0)
                port = Server.DefaultPort;
            string dataDir = null, storeDir = null;

            for (int i = 0; i < args.Length; i++)
            {
                string value = i + 1 < args.Length ? args[i + 1] : null;
                if (args[i] == "--port" && int.TryParse(value, out port) && port >= 0 && port <= 65535) i++;
                else if (args[i] == "--data" && value != null) { dataDir = value; i++; }
                else if (args[i] == "--store" && value != null) { storeDir = value; i++; }
                else
                {
                    Console.Error.WriteLine("Usage: OGServer [--port N] [--data DIR] [--store DIR]");
                    return 2;
                }
            }

            var stop = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, context => { context.Cancel = true; stop.Set(); }))
            {
                var server = new Server(port, dataDir, storeDir) { Log = Console.WriteLine };
                try
                {
                    server.Start();
                }
                catch (HttpListenerException e)
                {
                    Console.Error.WriteLine("OGServer could not listen on port " + port + ": " + e.Message);
                    return 1;
                }
                Console.WriteLine("OGServer listening on " + server.BaseUrl);
                stop.Wait();
                server.Stop();
            }
            Console.WriteLine("OGServer stopped");
            return 0;
        }
    }
}
