// Stand-in for a Calranex rack server's management controller (IMC): its managed-object tree and the XML API
// methods (POST /nuova) that read and change it. The tree is read from an inventory XML file.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml;

namespace Calranex.ImcController
{
    /// <summary>
    /// The controller's state: a tree of managed objects (elements with dn and rn attributes), its users' sessions and
    /// the XML API that works on them.
    /// </summary>
    public class ManagementTree
    {
        #region Fields

        private readonly object _lock = new object();
        private readonly XmlDocument _doc = new XmlDocument();
        private readonly XmlElement _root;
        private readonly HashSet<string> _sessions = new HashSet<string>();
        private readonly HashSet<string> _tokens = new HashSet<string>();

        #endregion

        #region Constructor

        /// <summary>
        /// Reads the tree from an inventory file: nested managed-object elements under one root element, each with an rn
        /// (or a dn); the missing dn and rn attributes are computed.
        /// </summary>
        public ManagementTree(string inventoryPath)
        {
            _doc.Load(inventoryPath);
            _root = _doc.DocumentElement;
            foreach (XmlElement element in _root.ChildNodes.OfType<XmlElement>())
            {
                Name(element, string.Empty);
            }
        }

        #endregion

        #region Properties

        /// <summary>The lock every reader and writer of the tree holds.</summary>
        public object SyncRoot
        {
            get { return _lock; }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Answers one XML API method.
        /// </summary>
        public string Invoke(string requestXml)
        {
            XmlDocument request = new XmlDocument();
            try
            {
                request.LoadXml(requestXml);
            }
            catch (XmlException exc)
            {
                return string.Format("<error response=\"yes\" errorCode=\"101\" invocationResult=\"error\" errorDescr=\"{0}\"/>", Escape(exc.Message));
            }
            XmlElement method = request.DocumentElement;
            XmlDocument response = new XmlDocument();
            XmlElement result = response.CreateElement(method.Name);
            response.AppendChild(result);
            result.SetAttribute("cookie", method.GetAttribute("cookie"));
            result.SetAttribute("response", "yes");
            lock (_lock)
            {
                try
                {
                    return Answer(method, result);
                }
                catch (Exception exc)
                {
                    return Fail(result, 103, exc.Message);
                }
            }
        }

        /// <summary>
        /// True when the name and password are those of an active local user.
        /// </summary>
        public bool Authenticate(string name, string password)
        {
            return User(name, password) != null;
        }

        /// <summary>
        /// Uses up a token of aaaGetComputeAuthTokens; false when it was never issued or already used.
        /// </summary>
        public bool UseToken(string token)
        {
            lock (_lock)
            {
                return token != null && _tokens.Remove(token);
            }
        }

        /// <summary>The object of a dn, or null.</summary>
        public XmlElement Find(string dn)
        {
            return Descendants().FirstOrDefault(x => x.GetAttribute("dn") == dn);
        }

        /// <summary>Every object of the tree.</summary>
        public IEnumerable<XmlElement> Descendants()
        {
            return _root.SelectNodes("descendant::*").OfType<XmlElement>().ToList();
        }

        /// <summary>
        /// Adds an object of a class under a parent, named by its rn.
        /// </summary>
        public XmlElement Create(XmlElement parent, string classId, string rn)
        {
            XmlElement element = _doc.CreateElement(classId);
            element.SetAttribute("dn", parent.GetAttribute("dn") + "/" + rn);
            element.SetAttribute("rn", rn);
            parent.AppendChild(element);
            return element;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The active local user of the name and password, or null.
        /// </summary>
        private XmlElement User(string name, string password)
        {
            lock (_lock)
            {
                return string.IsNullOrEmpty(name) ? null : Descendants().FirstOrDefault(x => x.Name == "aaaUser" && x.GetAttribute("name") == name
                    && x.GetAttribute("pwd") == password && x.GetAttribute("accountStatus") != "inactive");
            }
        }

        /// <summary>
        /// Carries out a method and fills its response element.
        /// </summary>
        private string Answer(XmlElement method, XmlElement result)
        {
            string error = method.Name == "aaaLogin" ? null : CheckSession(method);
            if (error != null)
            {
                return Fail(result, 552, error);
            }
            switch (method.Name)
            {
                case "aaaLogin":
                    XmlElement user = User(method.GetAttribute("inName"), method.GetAttribute("inPassword"));
                    if (user == null)
                    {
                        return Fail(result, 551, "Authentication failed");
                    }
                    string cookie = NewToken();
                    _sessions.Add(cookie);
                    result.SetAttribute("outCookie", cookie);
                    result.SetAttribute("outRefreshPeriod", "600");
                    result.SetAttribute("outPriv", user.GetAttribute("priv"));
                    result.SetAttribute("outSessionId", _sessions.Count.ToString());
                    result.SetAttribute("outVersion", Find("sys/rack-unit-1/mgmt/fw-system") != null
                        ? Find("sys/rack-unit-1/mgmt/fw-system").GetAttribute("version") : string.Empty);
                    break;
                case "aaaLogout":
                    _sessions.Remove(method.GetAttribute("inCookie"));
                    result.SetAttribute("outStatus", "success");
                    break;
                case "aaaGetComputeAuthTokens":
                    string tokens = NewToken() + "," + NewToken();
                    foreach (string token in tokens.Split(','))
                    {
                        _tokens.Add(token);
                    }
                    result.SetAttribute("outTokens", tokens);
                    break;
                case "configResolveClass":
                    AppendAll(result, "outConfigs", Descendants().Where(x => x.Name == method.GetAttribute("classId")), Hierarchical(method), true);
                    break;
                case "configResolveDn":
                    XmlElement found = Find(method.GetAttribute("dn"));
                    AppendAll(result, "outConfig", found == null ? new XmlElement[0] : new[] { found }, Hierarchical(method), true);
                    break;
                case "configResolveChildren":
                    XmlElement parent = Find(method.GetAttribute("inDn"));
                    string classId = method.GetAttribute("classId");
                    AppendAll(result, "outConfigs", parent == null ? new XmlElement[0] : parent.ChildNodes.OfType<XmlElement>()
                        .Where(x => string.IsNullOrEmpty(classId) || x.Name == classId), Hierarchical(method), true);
                    break;
                case "configConfMo":
                    XmlElement inConfig = method["inConfig"];
                    XmlElement mo = inConfig == null ? null : inConfig.ChildNodes.OfType<XmlElement>().FirstOrDefault();
                    if (mo == null)
                    {
                        return Fail(result, 103, "The inConfig holds no object.");
                    }
                    string dn = string.IsNullOrEmpty(mo.GetAttribute("dn")) ? method.GetAttribute("dn") : mo.GetAttribute("dn");
                    XmlElement changed;
                    error = Apply(mo, dn, out changed);
                    if (error != null)
                    {
                        return Fail(result, 103, error);
                    }
                    AppendAll(result, "outConfig", changed == null ? new XmlElement[0] : new[] { changed }, Hierarchical(method), false);
                    break;
                default:
                    return Fail(result, 101, "Unknown method " + method.Name);
            }
            return result.OwnerDocument.OuterXml;
        }

        /// <summary>
        /// Creates, changes or deletes the object of a dn from an inConfig object, then its children; then lets the device react.
        /// </summary>
        private string Apply(XmlElement mo, string dn, out XmlElement changed)
        {
            changed = Find(dn);
            string status = mo.GetAttribute("status");
            if (status == "deleted" || status == "removed")
            {
                if (changed != null)
                {
                    changed.ParentNode.RemoveChild(changed);
                }
                changed = null;
                return null;
            }
            if (changed == null)
            {
                int slash = dn.LastIndexOf('/');
                XmlElement parent = slash < 0 ? null : Find(dn.Substring(0, slash));
                if (parent == null)
                {
                    return "No parent object for " + dn;
                }
                changed = Create(parent, mo.Name, dn.Substring(slash + 1));
            }
            foreach (XmlAttribute attribute in mo.Attributes)
            {
                if (attribute.Name != "dn" && attribute.Name != "rn" && attribute.Name != "status")
                {
                    changed.SetAttribute(attribute.Name, attribute.Value);
                }
            }
            foreach (XmlElement child in mo.ChildNodes.OfType<XmlElement>())
            {
                string childDn = child.GetAttribute("dn");
                if (string.IsNullOrEmpty(childDn))
                {
                    childDn = dn + "/" + child.GetAttribute("rn");
                }
                XmlElement ignored;
                string error = Apply(child, childDn, out ignored);
                if (error != null)
                {
                    return error;
                }
            }
            React(changed, mo);
            return null;
        }

        /// <summary>
        /// What the device does when an object is configured.
        /// </summary>
        private void React(XmlElement element, XmlElement request)
        {
            switch (element.Name)
            {
                case "computeRackUnit":
                    if (request.HasAttribute("adminPower"))
                    {
                        string power = request.GetAttribute("adminPower");
                        element.SetAttribute("operPower", power == "down" || power == "soft-shut-down" ? "off" : "on");
                        if (power.Contains("reset") || power.Contains("cycle"))
                        {
                            int cycles;
                            int.TryParse(element.GetAttribute("powerCycles"), out cycles);
                            element.SetAttribute("powerCycles", (cycles + 1).ToString());
                        }
                    }
                    break;
                case "lsbootBootSecurity":
                    element.SetAttribute("secureBoot", element.GetAttribute("secureBoot").StartsWith("enable") ? "enabled" : "disabled");
                    break;
                case "commVMediaMap":
                    bool mapped = !string.IsNullOrEmpty(element.GetAttribute("map")) && !string.IsNullOrEmpty(element.GetAttribute("remoteShare"))
                        && !string.IsNullOrEmpty(element.GetAttribute("remoteFile"));
                    element.SetAttribute("mappingStatus", mapped ? "OK" : "Error: share and file are required");
                    break;
                case "huuFirmwareUpdater":
                    if (request.GetAttribute("adminState") == "trigger")
                    {
                        XmlElement updateStatus = element.ChildNodes.OfType<XmlElement>().FirstOrDefault(x => x.Name == "huuFirmwareUpdateStatus")
                            ?? Create(element, "huuFirmwareUpdateStatus", "updateStatus");
                        updateStatus.SetAttribute("overallStatus", "Update In Progress");
                        updateStatus.SetAttribute("updateStartTime", DateTime.Now.ToString("s"));
                        updateStatus.SetAttribute("updateEndTime", "NA");
                    }
                    break;
            }
            if (element.ParentNode.Name == "lsbootDef" && request.HasAttribute("order"))
            {
                Reorder(element);
            }
        }

        /// <summary>
        /// Gives a boot device the order it was set to, moving the others down.
        /// </summary>
        private static void Reorder(XmlElement device)
        {
            int order = 1;
            foreach (XmlElement other in device.ParentNode.ChildNodes.OfType<XmlElement>()
                .Where(x => x != device && x.HasAttribute("order")).OrderBy(x => int.Parse(x.GetAttribute("order"))))
            {
                if (order == int.Parse(device.GetAttribute("order")))
                {
                    order++;
                }
                other.SetAttribute("order", (order++).ToString());
            }
        }

        /// <summary>
        /// Appends copies of objects to a response container; a firmware update in progress completes when its status is read
        /// (poll).
        /// </summary>
        private void AppendAll(XmlElement result, string containerName, IEnumerable<XmlElement> elements, bool hierarchical, bool poll)
        {
            XmlElement container = result.OwnerDocument.CreateElement(containerName);
            result.AppendChild(container);
            foreach (XmlElement element in elements)
            {
                if (poll)
                {
                    foreach (XmlElement status in element.SelectNodes("descendant-or-self::huuFirmwareUpdateStatus").OfType<XmlElement>())
                    {
                        CompleteUpdate(status);
                    }
                }
                XmlElement copy = (XmlElement)result.OwnerDocument.ImportNode(element, hierarchical);
                foreach (XmlElement node in copy.SelectNodes("descendant-or-self::*").OfType<XmlElement>())
                {
                    node.RemoveAttribute("pwd");
                    if (!node.HasAttribute("status"))
                    {
                        node.SetAttribute("status", string.Empty);
                    }
                }
                container.AppendChild(copy);
            }
        }

        private static void CompleteUpdate(XmlElement status)
        {
            if (status.GetAttribute("overallStatus") != "Update In Progress")
            {
                return;
            }
            status.SetAttribute("overallStatus", "Update Completed Successfully");
            status.SetAttribute("updateEndTime", DateTime.Now.ToString("s"));
            foreach (XmlElement component in status.ChildNodes.OfType<XmlElement>())
            {
                component.SetAttribute("updateStatus", "Completed");
                component.SetAttribute("errorDescription", "NA");
                if (!string.IsNullOrEmpty(component.GetAttribute("newVersion")))
                {
                    component.SetAttribute("runningVersion", component.GetAttribute("newVersion"));
                }
            }
        }

        private string CheckSession(XmlElement method)
        {
            if (!method.HasAttribute("cookie"))
            {
                return "The attribute 'cookie' is required but missing.";
            }
            return _sessions.Contains(method.GetAttribute("cookie")) ? null : "Authorization required";
        }

        private static bool Hierarchical(XmlElement method)
        {
            return string.Compare(method.GetAttribute("inHierarchical"), "true", StringComparison.OrdinalIgnoreCase) == 0;
        }

        private static string Fail(XmlElement result, int code, string description)
        {
            result.SetAttribute("errorCode", code.ToString());
            result.SetAttribute("invocationResult", "error");
            result.SetAttribute("errorDescr", description);
            return result.OwnerDocument.OuterXml;
        }

        private static void Name(XmlElement element, string parentDn)
        {
            if (!element.HasAttribute("dn"))
            {
                element.SetAttribute("dn", string.IsNullOrEmpty(parentDn) ? element.GetAttribute("rn") : parentDn + "/" + element.GetAttribute("rn"));
            }
            if (!element.HasAttribute("rn"))
            {
                string dn = element.GetAttribute("dn");
                element.SetAttribute("rn", dn.Substring(dn.LastIndexOf('/') + 1));
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                Name(child, element.GetAttribute("dn"));
            }
        }

        private static string NewToken()
        {
            byte[] bytes = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            return BitConverter.ToString(bytes).Replace("-", string.Empty).ToLowerInvariant();
        }

        private static string Escape(string text)
        {
            return System.Security.SecurityElement.Escape(text);
        }

        #endregion
    }
}
