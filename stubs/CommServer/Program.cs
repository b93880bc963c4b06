// Stand-in for the comm server, the USB-CAN interface and the ECU behind it (outside devices of
// ECULogger). Start: mono CommServer.exe [port [image]]  (port 47110 and ecu-image.txt beside the
// program by default). Console: "ecu off"/"ecu on", "interface off"/"interface on", "quit".
using System;
using System.IO;
using System.Threading;

namespace CommServerStandIn
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : CommServer.DefaultPort;
            string image = args.Length > 1 ? args[1] : Path.Combine(CommServer.Folder, "ecu-image.txt");
            CommServer server = new CommServer(image);
            server.Start(port);
            Console.WriteLine("comm server stand-in on 127.0.0.1:{0}, ECU image {1}", port, image);
            Console.WriteLine("commands: ecu off | ecu on | interface off | interface on | quit");

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                switch (line.Trim())
                {
                    case "ecu off": server.EcuOn = false; break;
                    case "ecu on": server.EcuOn = true; break;
                    case "interface off": server.InterfaceOn = false; break;
                    case "interface on": server.InterfaceOn = true; break;
                    case "quit": server.Stop(); return;
                    case "": continue;
                    default: Console.WriteLine("unknown command"); continue;
                }
                Console.WriteLine("ECU {0}, interface {1}", server.EcuOn ? "on" : "off", server.InterfaceOn ? "on" : "off");
            }
            // no console (started in the background): serve until killed
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
