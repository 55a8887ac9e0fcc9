// Stand-in for the web server of a VX-3000 unit: the part of it that the firmware update
// (008 FirmwareUpdateViewModel) talks to over HTTP. It listens on 127.0.0.1 on a port the system
// picks and answers as a unit does:
//   PUT /firmware, PUT /api/firmware         takes the firmware image (the request body)
//   PUT /api/firmware?q=request              {"request":true}: the unit gets ready for an update
//   GET /api/reset                           {"requiredTime":n}: seconds the unit needs to get ready
//   GET /reset?delay=n, GET /api/reset?delay=n   restarts after n seconds; a received image is then in use
// With an ID and password set, a request without the matching Basic authorization gets 401.
// A port can be given instead: the unit as reached through a remote-maintenance relay, whose port
// is worked out from the unit's number (012 FirmwareUpdateViewModelMnt).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace UnitWebServer
{
    public class UnitWebServer : IDisposable
    {
        private readonly TcpListener listener;
        private readonly string authorization;
        private readonly int requiredTime;
        private byte[] receivedFirmware;

        /// <summary>Method and path of every request, in order.</summary>
        public List<string> Requests { get; } = new List<string>();
        /// <summary>The image the unit runs after its last restart.</summary>
        public byte[] RunningFirmware { get; private set; }
        /// <summary>The delay asked for by the last restart, or -1.</summary>
        public int ResetDelay { get; private set; } = -1;
        public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

        public UnitWebServer(string id = null, string password = null, int requiredTime = 0, int port = 0)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            if (id != null)
                authorization = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(id + ":" + password));
            this.requiredTime = requiredTime;
            listener.Start();
            new Thread(acceptLoop) { IsBackground = true }.Start();
        }

        private void acceptLoop()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            // Stopped before the loop first reached Accept.
            catch (InvalidOperationException) { }
        }

        private void serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                string requestLine = readLine(stream);
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                for (string line = readLine(stream); line != ""; line = readLine(stream))
                {
                    int colon = line.IndexOf(':');
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
                string length;
                byte[] body = new byte[headers.TryGetValue("Content-Length", out length) ? int.Parse(length) : 0];
                for (int read = 0; read < body.Length; )
                    read += stream.Read(body, read, body.Length - read);

                string[] parts = requestLine.Split(' ');
                string header;
                headers.TryGetValue("Authorization", out header);
                int status;
                string answer = "";
                lock (Requests)
                {
                    Requests.Add(parts[0] + " " + parts[1]);
                    if (authorization != null && header != authorization)
                        status = 401;
                    else
                        status = handle(parts[0], parts[1], body, out answer);
                }

                byte[] content = Encoding.UTF8.GetBytes(answer);
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Error") + "\r\n"
                    + "Content-Type: application/json\r\nContent-Length: " + content.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(content, 0, content.Length);
            }
        }

        private int handle(string method, string target, byte[] body, out string answer)
        {
            answer = "";
            string path = target.Split('?')[0];
            string query = target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : "";

            if (method == "PUT" && path == "/api/firmware" && query == "q=request")
                return Encoding.UTF8.GetString(body).Replace(" ", "") == "{\"request\":true}" ? 200 : 400;
            if (method == "PUT" && (path == "/firmware" || path == "/api/firmware"))
            {
                receivedFirmware = body;
                return 200;
            }
            if (method == "GET" && path == "/api/reset" && query == "")
            {
                answer = "{\"requiredTime\":" + requiredTime + "}";
                return 200;
            }
            if (method == "GET" && (path == "/reset" || path == "/api/reset") && query.StartsWith("delay="))
            {
                ResetDelay = int.Parse(query.Substring("delay=".Length));
                if (receivedFirmware != null)
                    RunningFirmware = receivedFirmware;
                return 200;
            }
            return 404;
        }

        private static string readLine(Stream stream)
        {
            var line = new StringBuilder();
            for (int b = stream.ReadByte(); b != '\n' && b != -1; b = stream.ReadByte())
            {
                if (b != '\r')
                    line.Append((char)b);
            }
            return line.ToString();
        }

        public void Dispose()
        {
            listener.Stop();
        }
    }
}
