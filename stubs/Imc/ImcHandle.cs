// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product:
// the session with a controller, which sends the XML API methods as HTTP(S) POSTs to /nuova.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Xml;

namespace Calranex.Imc
{
    /// <summary>
    /// The family of a rack server. C, C_Series and Ucsc name the same value.
    /// </summary>
    public enum RackSeries
    {
        Ucsc = 0,
        C = Ucsc,
        C_Series = Ucsc,
        Ucse = 1,
        M1 = 2
    }

    /// <summary>
    /// What to do with a controller certificate that does not validate.
    /// </summary>
    public enum InvalidCertificateHandling
    {
        Ignore,
        Continue
    }

    /// <summary>
    /// How the SDK treats the controller's (self-signed) certificate, for the whole process.
    /// </summary>
    public static class ServerCertificateHandling
    {
        private static InvalidCertificateHandling _action = InvalidCertificateHandling.Ignore;

        /// <summary>
        /// Continue accepts any certificate from then on (the controller's web calls rely on it too).
        /// </summary>
        public static InvalidCertificateHandling InvalidCertificateAction
        {
            get { return _action; }
            set
            {
                _action = value;
                if (value == InvalidCertificateHandling.Continue)
                {
                    ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
                }
            }
        }
    }

    /// <summary>
    /// Helpers for distinguished names.
    /// </summary>
    public static class Utils
    {
        public static string MakeDn(string parentDn, string rn)
        {
            return string.IsNullOrEmpty(parentDn) ? rn : parentDn + "/" + rn;
        }
    }

    /// <summary>
    /// A session with one controller.
    /// </summary>
    public class ImcHandle
    {
        #region Fields

        private RackSeries? _rackSeries;

        #endregion

        #region Properties

        /// <summary>The controller's address, as given at login.</summary>
        public string Name { get; private set; }

        /// <summary>The controller's base URL, without a trailing slash.</summary>
        public string Uri { get; private set; }

        /// <summary>The session cookie; empty when there is no session.</summary>
        public string Cookie { get; private set; }

        /// <summary>The controller's firmware version, as reported at login.</summary>
        public UcsVersion Version { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Logs in to the controller (aaaLogin). A refused login leaves the session invalid.
        /// </summary>
        public bool Login(string ip, string username, SecureString password, bool noSsl, int? port, IWebProxy proxy)
        {
            Name = ip;
            Uri = string.Format("{0}://{1}{2}", noSsl ? "http" : "https", ip, port.HasValue ? ":" + port.Value : string.Empty);
            Cookie = string.Empty;
            _rackSeries = null;

            XmlDocument request = NewMethod("aaaLogin");
            request.DocumentElement.SetAttribute("inName", username);
            request.DocumentElement.SetAttribute("inPassword", ToPlainText(password));
            int errorCode;
            string errorDescr;
            XmlElement response = Send(request, null, out errorCode, out errorDescr);
            if (errorCode != 0 || response == null)
            {
                return false;
            }
            Cookie = response.GetAttribute("outCookie");
            Version = new UcsVersion(response.GetAttribute("outVersion"));
            return IsSessionValid();
        }

        public bool IsSessionValid()
        {
            return !string.IsNullOrEmpty(Cookie);
        }

        /// <summary>
        /// Ends the session (aaaLogout).
        /// </summary>
        public void Logout(Action<string> dumpXml = null)
        {
            if (IsSessionValid())
            {
                XmlDocument request = NewMethod("aaaLogout");
                request.DocumentElement.SetAttribute("inCookie", Cookie);
                int errorCode;
                string errorDescr;
                Send(request, dumpXml, out errorCode, out errorDescr);
            }
            Cookie = string.Empty;
        }

        /// <summary>
        /// The server family, from the model the controller reports: C-series for UCSC models, E-series for UCS-E, M1 for first generation.
        /// </summary>
        public RackSeries GetRackSeries()
        {
            if (!_rackSeries.HasValue)
            {
                ConfigResolveClass result = MethodFactory.ConfigResolveClass(this, ComputeRackUnit.ClassId, "false", null);
                ComputeRackUnit unit = result.OutConfigs.GetChild<ComputeRackUnit>().FirstOrDefault();
                string model = unit != null && unit.Model != null ? unit.Model.ToUpperInvariant() : string.Empty;
                RackSeries series = RackSeries.Ucsc;
                if (model.StartsWith("UCS-E"))
                {
                    series = RackSeries.Ucse;
                }
                else if (model.EndsWith("-M1"))
                {
                    series = RackSeries.M1;
                }
                if (result.ErrorCode != 0)
                {
                    return series;
                }
                _rackSeries = series;
            }
            return _rackSeries.Value;
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// A method element carrying the session cookie.
        /// </summary>
        internal XmlDocument NewMethod(string name)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement method = doc.CreateElement(name);
            method.SetAttribute("cookie", Cookie ?? string.Empty);
            doc.AppendChild(method);
            return doc;
        }

        /// <summary>
        /// Posts a method to the controller and returns its response element. Transport and controller errors come back as an
        /// error code and description, never as an exception.
        /// </summary>
        internal XmlElement Send(XmlDocument request, Action<string> dumpXml, out int errorCode, out string errorDescr)
        {
            errorCode = 0;
            errorDescr = string.Empty;
            string body = request.OuterXml;
            Dump(dumpXml, body);
            try
            {
                HttpWebRequest web = (HttpWebRequest)WebRequest.Create(Uri + "/nuova");
                web.Method = "POST";
                web.ContentType = "text/xml";
                web.Timeout = 60000;
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                web.ContentLength = bytes.Length;
                using (Stream stream = web.GetRequestStream())
                {
                    stream.Write(bytes, 0, bytes.Length);
                }
                string text;
                using (WebResponse response = web.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                {
                    text = reader.ReadToEnd();
                }
                Dump(dumpXml, text);
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(text);
                XmlElement root = doc.DocumentElement;
                int code;
                if (int.TryParse(root.GetAttribute("errorCode"), out code) && code != 0)
                {
                    errorCode = code;
                    errorDescr = root.GetAttribute("errorDescr");
                }
                return root;
            }
            catch (WebException exc)
            {
                errorCode = -1;
                errorDescr = exc.Status == WebExceptionStatus.ConnectFailure ? "Unable to connect to the remote server" : exc.Message;
            }
            catch (Exception exc)
            {
                errorCode = -1;
                errorDescr = exc.Message;
            }
            return null;
        }

        #endregion

        #region Private methods

        private static void Dump(Action<string> dumpXml, string xml)
        {
            if (dumpXml == null)
            {
                return;
            }
            try
            {
                dumpXml(xml);
            }
            catch
            {
                // a failing log callback does not fail the call
            }
        }

        private static string ToPlainText(SecureString secure)
        {
            if (secure == null)
            {
                return string.Empty;
            }
            IntPtr pointer = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(pointer);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        #endregion
    }
}
