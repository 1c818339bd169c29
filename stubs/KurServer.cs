// A stand-in for TCMB's rate server (www.tcmb.gov.tr), for running and testing the service without a network.
// Reached through .NET's proxy setting, it answers a GET with the rate file at the same path under kurlar/.
// It reads HTTP itself: Mono's HttpListener refuses a proxied request for another host unless it listens on every address.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public class KurServer
    {
        public int Requests;

        public void Start(int port)
        {
            SqlServerStandIn.Listen(port, Serve);
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    StreamReader reader = new StreamReader(stream, Encoding.ASCII);

                    // "GET http://www.tcmb.gov.tr/kurlar/today.xml HTTP/1.1", then the headers up to an empty line
                    string target = reader.ReadLine().Split(' ')[1];
                    while (!string.IsNullOrEmpty(reader.ReadLine()))
                    {
                    }

                    string path = new Uri(new Uri("http://127.0.0.1/"), target).AbsolutePath;
                    string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path.TrimStart('/'));
                    Interlocked.Increment(ref Requests);
                    Console.WriteLine("GET " + path);

                    byte[] body = File.Exists(file) ? File.ReadAllBytes(file) : new byte[0];
                    byte[] head = Encoding.ASCII.GetBytes((body.Length > 0 ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found")
                        + "\r\nContent-Type: text/xml\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                    stream.Write(head, 0, head.Length);
                    stream.Write(body, 0, body.Length);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
