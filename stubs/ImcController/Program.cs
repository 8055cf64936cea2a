// Stand-in for a Calranex rack server's management controller (IMC): starts one controller from the command line.
using System;
using System.IO;
using System.Threading;

namespace Calranex.ImcController
{
    /// <summary>
    /// ImcController.exe ADDRESS [PORT] [INVENTORY.xml]: answers /nuova, /data and /kvm.jnlp over HTTPS on ADDRESS:PORT
    /// (443 by default) with the managed-object tree of INVENTORY.xml (the sample inventory.xml beside the program by default).
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: ImcController.exe ADDRESS [PORT] [INVENTORY.xml]");
                return 2;
            }
            int port = args.Length > 1 ? int.Parse(args[1]) : 443;
            string inventory = args.Length > 2 ? args[2]
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "inventory.xml");
            ControllerServer server = new ControllerServer(args[0], port, inventory);
            server.Start();
            Console.WriteLine("Controller listening on https://{0}:{1}/ with {2}", args[0], port, inventory);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
