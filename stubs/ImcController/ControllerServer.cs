// Stand-in for a Calranex rack server's management controller (IMC): the HTTPS server that answers the XML API
// (/nuova), the web interface's /data calls and the KVM launch file (/kvm.jnlp) on one address and port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Xml;

namespace Calranex.ImcController
{
    /// <summary>
    /// One controller: an HTTPS listener with a self-signed certificate, over the managed-object tree of an inventory file.
    /// </summary>
    public class ControllerServer
    {
        #region Fields

        private const string CertificatePassword = "calranex";

        private readonly string _address;
        private readonly int _port;
        private readonly ManagementTree _tree;
        private readonly WebApi _web;
        private readonly X509Certificate2 _certificate;
        private TcpListener _listener;

        #endregion

        /// <summary>
        /// A controller on an address and port, with the state of an inventory file. The certificate (controller.pfx) is
        /// taken from beside the program.
        /// </summary>
        public ControllerServer(string address, int port, string inventoryPath)
        {
            _address = address;
            _port = port;
            _tree = new ManagementTree(inventoryPath);
            _web = new WebApi(_tree);
            foreach (XmlElement mgmtIf in _tree.Descendants().Where(x => x.Name == "mgmtIf"))
            {
                // the management interface reports the address the controller is reached at
                mgmtIf.SetAttribute("extIp", address);
            }
            string certificate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "controller.pfx");
            _certificate = new X509Certificate2(certificate, CertificatePassword);
        }

        /// <summary>The controller's managed-object tree.</summary>
        public ManagementTree Tree
        {
            get { return _tree; }
        }

        /// <summary>
        /// Starts listening; requests are answered on background threads.
        /// </summary>
        public void Start()
        {
            _listener = new TcpListener(IPAddress.Parse(_address), _port);
            _listener.Start();
            Thread accept = new Thread(Accept) { IsBackground = true };
            accept.Start();
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
        }

        #region Private methods

        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Thread worker = new Thread(() => Serve(client)) { IsBackground = true };
                worker.Start();
            }
        }

        /// <summary>
        /// Reads one HTTP request over TLS and answers it.
        /// </summary>
        private void Serve(TcpClient client)
        {
            try
            {
                using (client)
                using (SslStream ssl = new SslStream(client.GetStream(), false))
                {
                    ssl.AuthenticateAsServer(_certificate, false, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                    string requestLine;
                    Dictionary<string, string> headers;
                    string body;
                    if (!ReadRequest(ssl, out requestLine, out headers, out body))
                    {
                        return;
                    }
                    string target = Uri.UnescapeDataString(requestLine.Split(' ')[1]);
                    string cookie;
                    headers.TryGetValue("cookie", out cookie);
                    Reply(ssl, Route(target, body, cookie));
                }
            }
            catch (Exception exc)
            {
                Console.Error.WriteLine("Request failed: " + exc.Message);
            }
        }

        /// <summary>
        /// The answer to a request: status code, extra headers and body.
        /// </summary>
        private Tuple<int, string, string> Route(string target, string body, string cookie)
        {
            string path = target.Split('?')[0];
            string query = target.Contains("?") ? target.Substring(target.IndexOf('?') + 1) : string.Empty;
            string session = Cookie(cookie, "sessionCookie");
            switch (path)
            {
                case "/nuova":
                    return Tuple.Create(200, string.Empty, _tree.Invoke(body));
                case "/data/login":
                    string newSession = _web.Login(body);
                    return newSession == null
                        ? Tuple.Create(401, string.Empty, "<root><status>failed</status><authResult>1</authResult></root>")
                        : Tuple.Create(200, "Set-Cookie: sessionCookie=" + newSession + "; path=/\r\n", "<root><status>ok</status><authResult>0</authResult></root>");
                case "/data/logout":
                    _web.Logout(session);
                    return Tuple.Create(200, string.Empty, "<root><status>ok</status></root>");
                case "/data":
                    return Tuple.Create(200, string.Empty, _web.Invoke(session, query));
                case "/kvm.jnlp":
                    return Jnlp(query);
            }
            return Tuple.Create(404, string.Empty, "<root><status>failed</status><errorMsg>Not found</errorMsg></root>");
        }

        /// <summary>
        /// The Java Web Start file of the KVM console, for the two one-time tokens of aaaGetComputeAuthTokens.
        /// </summary>
        private Tuple<int, string, string> Jnlp(string query)
        {
            Dictionary<string, string> parameters = query.Split('&').Select(x => x.Split(new[] { '=' }, 2))
                .Where(x => x.Length == 2).GroupBy(x => x[0]).ToDictionary(x => x.Key, x => x.First()[1]);
            string token1, token2, address;
            parameters.TryGetValue("tkn1", out token1);
            parameters.TryGetValue("tkn2", out token2);
            parameters.TryGetValue("garviliaAddr", out address);
            if (!_tree.UseToken(token1) || !_tree.UseToken(token2))
            {
                return Tuple.Create(403, string.Empty, "<root><status>failed</status><errorMsg>Invalid tokens</errorMsg></root>");
            }
            string jnlp = string.Format(
                "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<jnlp spec=\"1.0+\" codebase=\"https://{0}:{1}/\">\n" +
                "  <information><title>KVM Console {0}</title><vendor>Calranex</vendor></information>\n" +
                "  <resources><j2se version=\"1.6+\"/><jar href=\"kvm.jar\" main=\"true\"/></resources>\n" +
                "  <application-desc main-class=\"com.calranex.kvm.Console\"><argument>{2}</argument><argument>{3}</argument><argument>2068</argument></application-desc>\n" +
                "</jnlp>\n", address, _port, token1, token2);
            return Tuple.Create(200, string.Empty, jnlp);
        }

        private static string Cookie(string header, string name)
        {
            if (string.IsNullOrEmpty(header))
            {
                return null;
            }
            return header.Split(';').Select(x => x.Trim().Split(new[] { '=' }, 2))
                .Where(x => x.Length == 2 && x[0] == name).Select(x => x[1]).FirstOrDefault();
        }

        private static bool ReadRequest(Stream stream, out string requestLine, out Dictionary<string, string> headers, out string body)
        {
            headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            body = string.Empty;
            requestLine = ReadLine(stream);
            if (string.IsNullOrEmpty(requestLine))
            {
                return false;
            }
            string line;
            while (!string.IsNullOrEmpty(line = ReadLine(stream)))
            {
                int colon = line.IndexOf(':');
                if (colon > 0)
                {
                    headers[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                }
            }
            string lengthText;
            int length;
            if (headers.TryGetValue("content-length", out lengthText) && int.TryParse(lengthText, out length) && length > 0)
            {
                byte[] buffer = new byte[length];
                int read = 0;
                while (read < length)
                {
                    int count = stream.Read(buffer, read, length - read);
                    if (count <= 0)
                    {
                        break;
                    }
                    read += count;
                }
                body = Encoding.UTF8.GetString(buffer, 0, read);
            }
            return true;
        }

        private static string ReadLine(Stream stream)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
            {
                if (b != '\r')
                {
                    bytes.Add((byte)b);
                }
            }
            return b < 0 && bytes.Count == 0 ? null : Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Reply(Stream stream, Tuple<int, string, string> answer)
        {
            byte[] body = Encoding.UTF8.GetBytes(answer.Item3);
            string reason = answer.Item1 == 200 ? "OK" : answer.Item1 == 401 ? "Unauthorized" : answer.Item1 == 403 ? "Forbidden" : "Not Found";
            string head = string.Format("HTTP/1.1 {0} {1}\r\nContent-Type: text/xml\r\nContent-Length: {2}\r\nConnection: close\r\n{3}\r\n",
                answer.Item1, reason, body.Length, answer.Item2);
            byte[] headBytes = Encoding.ASCII.GetBytes(head);
            stream.Write(headBytes, 0, headBytes.Length);
            stream.Write(body, 0, body.Length);
            stream.Flush();
        }

        #endregion
    }
}
