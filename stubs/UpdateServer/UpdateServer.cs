// Stand-in for the vendor's update server. Run as an HTTP proxy on this machine
// (mono UpdateServer.exe <port> <package list file>, then http_proxy=http://127.0.0.1:<port>):
// a GET of the update address answers the package list file; anything else gets 404.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace UpdateServer
{
    public static class Program
    {
        public const string UPDATE_URL = "http://update.telrinex.example/packages.xml";

        public static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: mono UpdateServer.exe <port> <package list file>");
                return 2;
            }
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("Update server on port " + args[0]);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                using (NetworkStream stream = client.GetStream())
                {
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);
                    string request = reader.ReadLine() ?? "";
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }
                    string[] parts = request.Split(' ');
                    bool found = parts.Length > 1 && parts[0] == "GET" && parts[1] == UPDATE_URL;
                    byte[] body = found ? File.ReadAllBytes(args[1]) : Encoding.ASCII.GetBytes("not found");
                    string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") + "\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    Console.WriteLine(request + " -> " + (found ? 200 : 404));
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    stream.Write(headBytes, 0, headBytes.Length);
                    stream.Write(body, 0, body.Length);
                }
            }
        }
    }
}
