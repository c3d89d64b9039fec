// Stand-in for the gas chromatograph's SOAP service (see LanteNorService.cs): starts it on
// 127.0.0.1 at the port from App.config or "port=NNNN", prints its address, runs until Enter
// or end of input.
using System;
using System.Configuration;

namespace LanteNorStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = int.Parse(ConfigurationManager.AppSettings["port"] ?? "8090");
            foreach (string arg in args)
                if (arg.StartsWith("port=", StringComparison.OrdinalIgnoreCase))
                    port = int.Parse(arg.Substring(5));
            using (LanteNorStandInHost host = new LanteNorStandInHost(port))
            {
                host.Start();
                Console.WriteLine(host.Uri);
                Console.Out.Flush();
                // Runs until Enter, or forever when input is closed (started in the background).
                if (Console.ReadLine() == null)
                    System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
            }
            return 0;
        }
    }
}
