// Stand-in for the maker's software site, which the firmware download (Utilities.GetDownloadInfoFromCCO,
// GetImageListByComponent and Download of Calranex.Integration.Common) reaches. It answers the image locator
// (POST .../cgi-bin/front.x/ida/locator/locator.pl, form field inputXML=<locator><input><mdfConcept id="..."/>) with the
// images of that platform id, and serves the image files under /download/. Every request needs HTTP Basic credentials;
// missing or wrong ones get 401. The images are the files of a folder, described by its catalog.xml:
//   <catalog><image mdfId="284296254" file="huu.iso" version="2.0(3d)" fileDescription="Calranex UCS Host Upgrade Utility" /></catalog>
// size, md5 checksum and URLs are computed from the files.
// Usage: Calranex.SoftwareSite.exe <prefix, e.g. http://127.0.0.1:8080/> <user> <password> <image folder>
// and point the calling program's appSettings key "SoftwareSiteLocatorUrl" at <prefix>cgi-bin/front.x/ida/locator/locator.pl.
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;

namespace Calranex.SoftwareSite
{
    /// <summary>
    /// A small HTTP server that stands in for the maker's software site.
    /// </summary>
    public class SoftwareSite
    {
        public const string LocatorPath = "cgi-bin/front.x/ida/locator/locator.pl";
        private const string DownloadPath = "download/";

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _prefix;
        private readonly string _user;
        private readonly string _password;
        private readonly string _folder;

        public SoftwareSite(string prefix, string user, string password, string folder)
        {
            _prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            _user = user;
            _password = password;
            _folder = folder;
            _listener.Prefixes.Add(_prefix);
        }

        /// <summary>
        /// The URL of the image locator of this site.
        /// </summary>
        public string LocatorUrl
        {
            get { return _prefix + LocatorPath; }
        }

        public void Start()
        {
            _listener.Start();
            Thread thread = new Thread(Listen) { IsBackground = true };
            thread.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: Calranex.SoftwareSite.exe <prefix> <user> <password> <image folder>");
                return 2;
            }
            SoftwareSite site = new SoftwareSite(args[0], args[1], args[2], args[3]);
            site.Start();
            Console.WriteLine("Software site listening; locator at {0}", site.LocatorUrl);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(Handle, context);
            }
        }

        private void Handle(object state)
        {
            HttpListenerContext context = (HttpListenerContext)state;
            HttpListenerResponse response = context.Response;
            try
            {
                string path = context.Request.Url.AbsolutePath.TrimStart('/');
                Console.WriteLine("{0} /{1}", context.Request.HttpMethod, path);
                if (!IsAuthorized(context.Request.Headers["Authorization"]))
                {
                    response.StatusCode = 401;
                    response.AddHeader("WWW-Authenticate", "Basic realm=\"software\"");
                }
                else if (path == LocatorPath && context.Request.HttpMethod == "POST")
                {
                    string body;
                    using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                    {
                        body = reader.ReadToEnd();
                    }
                    byte[] answer = Encoding.UTF8.GetBytes(Locate(body));
                    response.ContentType = "text/xml";
                    response.ContentLength64 = answer.Length;
                    response.OutputStream.Write(answer, 0, answer.Length);
                }
                else if (path.StartsWith(DownloadPath) && File.Exists(Path.Combine(_folder, Path.GetFileName(path.Substring(DownloadPath.Length)))))
                {
                    using (FileStream image = File.OpenRead(Path.Combine(_folder, Path.GetFileName(path.Substring(DownloadPath.Length)))))
                    {
                        response.ContentType = "application/octet-stream";
                        response.ContentLength64 = image.Length;
                        image.CopyTo(response.OutputStream);
                    }
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (XmlException)
            {
                response.StatusCode = 400;
            }
            finally
            {
                response.Close();
            }
        }

        private bool IsAuthorized(string authorization)
        {
            if (authorization == null || !authorization.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string pair = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6).Trim()));
            return pair == _user + ":" + _password;
        }

        /// <summary>
        /// Answers a locator request: the images of the catalog for the platform id the request names.
        /// </summary>
        private string Locate(string body)
        {
            const string field = "inputXML=";
            XmlDocument request = new XmlDocument();
            request.LoadXml(body.StartsWith(field) ? body.Substring(field.Length) : body);
            XmlElement concept = (XmlElement)request.SelectSingleNode("//mdfConcept");
            string mdfId = concept == null ? string.Empty : concept.GetAttribute("id");

            XmlDocument catalog = new XmlDocument();
            catalog.Load(Path.Combine(_folder, "catalog.xml"));

            XmlDocument answer = new XmlDocument();
            XmlElement output = answer.CreateElement("output");
            answer.AppendChild(answer.CreateElement("locator")).AppendChild(output);
            XmlElement platform = (XmlElement)output.AppendChild(answer.CreateElement("mdfConcept"));
            platform.SetAttribute("id", mdfId);
            foreach (XmlElement entry in catalog.SelectNodes("/catalog/image"))
            {
                string file = Path.Combine(_folder, entry.GetAttribute("file"));
                if (entry.GetAttribute("mdfId") != mdfId || !File.Exists(file))
                {
                    continue;
                }
                string url = _prefix + DownloadPath + Path.GetFileName(file);
                XmlElement image = (XmlElement)platform.AppendChild(answer.CreateElement("image"));
                AddProperty(image, "version", entry.GetAttribute("version"));
                AddProperty(image, "imageName", Path.GetFileName(file));
                AddProperty(image, "url", url);
                AddProperty(image, "IPurl", url);
                AddProperty(image, "size", new FileInfo(file).Length.ToString());
                AddProperty(image, "checksum", Md5(file)).SetAttribute("type", "md5");
                AddProperty(image, "fileDescription", entry.GetAttribute("fileDescription"));
            }
            return answer.OuterXml;
        }

        private static XmlElement AddProperty(XmlElement image, string name, string value)
        {
            XmlElement property = (XmlElement)image.AppendChild(image.OwnerDocument.CreateElement("property"));
            property.SetAttribute("name", name);
            property.SetAttribute("value", value);
            return property;
        }

        private static string Md5(string file)
        {
            using (MD5 md5 = MD5.Create())
            using (FileStream stream = File.OpenRead(file))
            {
                return BitConverter.ToString(md5.ComputeHash(stream)).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
