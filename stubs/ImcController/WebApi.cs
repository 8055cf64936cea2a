// Stand-in for a Calranex rack server's management controller (IMC): the web interface's /data calls (login, storage
// adapters, physical and virtual drives and their operations, IP settings, logout), worked on the managed-object tree.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Calranex.ImcController
{
    /// <summary>
    /// The /data calls of the controller's web interface. Storage lives in the tree as storageController objects with
    /// storageLocalDisk (id, coercedSize, pdStatus) and storageVirtualDrive (id, name, raidLevel, size, drives, bootDrive) children.
    /// </summary>
    public class WebApi
    {
        private const string Unconfigured = "Unconfigured Good";

        private readonly ManagementTree _tree;
        private readonly HashSet<string> _sessions = new HashSet<string>();

        public WebApi(ManagementTree tree)
        {
            _tree = tree;
        }

        /// <summary>
        /// Logs a user in with a "user=..&amp;password=..." body; returns the session id, or null when refused.
        /// </summary>
        public string Login(string body)
        {
            Dictionary<string, string> form = body.Split('&').Select(x => x.Split(new[] { '=' }, 2))
                .Where(x => x.Length == 2).GroupBy(x => x[0]).ToDictionary(x => x.Key, x => x.First()[1]);
            string user, password;
            form.TryGetValue("user", out user);
            form.TryGetValue("password", out password);
            if (!_tree.Authenticate(user, password))
            {
                return null;
            }
            string session = Guid.NewGuid().ToString("N");
            lock (_sessions)
            {
                _sessions.Add(session);
            }
            return session;
        }

        public void Logout(string session)
        {
            lock (_sessions)
            {
                _sessions.Remove(session ?? string.Empty);
            }
        }

        /// <summary>
        /// Answers a /data?get=... or /data?set=... call of a logged-in session.
        /// </summary>
        public string Invoke(string session, string query)
        {
            lock (_sessions)
            {
                if (session == null || !_sessions.Contains(session))
                {
                    return Status("Authorization required");
                }
            }
            lock (_tree.SyncRoot)
            {
                try
                {
                    if (query.StartsWith("get="))
                    {
                        return Get(query.Substring(4));
                    }
                    if (query.StartsWith("set="))
                    {
                        return Set(query.Substring(4));
                    }
                    return Status("Unknown request");
                }
                catch (Exception exc)
                {
                    return Status(exc.Message);
                }
            }
        }

        #region Reading

        private string Get(string what)
        {
            Match match = Regex.Match(what, @"^(\w+)\[(\S+) ([^\]]*)\]$");
            if (!match.Success)
            {
                return Status("Unknown request " + what);
            }
            string slot = match.Groups[2].Value;
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("root");
            doc.AppendChild(root);
            Add(root, "status", "ok");
            switch (match.Groups[1].Value)
            {
                case "storadapter":
                    XmlElement adapters = Add(root, "AdapterList", null);
                    foreach (XmlElement controller in Controllers().Where(x => slot == "ALL" || x.GetAttribute("id") == slot))
                    {
                        XmlElement adapter = Add(adapters, "Adapter", null);
                        Add(adapter, "controller", controller.GetAttribute("id"));
                        Add(adapter, "product-name", controller.GetAttribute("model"));
                        Add(adapter, "default-writePolicy", controller.GetAttribute("defaultWritePolicy"));
                        Add(adapter, "has-foreign-config", Disks(controller).Any(x => x.GetAttribute("pdStatus") == "Foreign Configuration") ? "true" : "false");
                        foreach (string level in new[] { "0", "1", "5", "6", "10", "50", "60" })
                        {
                            Add(adapter, "supports-raid-" + level, Levels(controller).Contains(level) ? "true" : "false");
                        }
                    }
                    break;
                case "physicalDrive":
                    XmlElement drives = Add(root, "PhysicalDriveList", null);
                    foreach (XmlElement disk in Disks(Controller(slot)))
                    {
                        XmlElement drive = Add(drives, "PhysicalDrive", null);
                        Add(drive, "physical-drive", disk.GetAttribute("id"));
                        Add(drive, "coerced-size", disk.GetAttribute("coercedSize"));
                        Add(drive, "physical-drive-status", disk.GetAttribute("pdStatus"));
                    }
                    break;
                case "virtualDrive":
                    XmlElement virtualDrives = Add(root, "VirtualDriveList", null);
                    foreach (XmlElement vd in VirtualDrives(Controller(slot)))
                    {
                        XmlElement drive = Add(virtualDrives, "VirtualDrive", null);
                        Add(drive, "virtual-drive", vd.GetAttribute("id"));
                        Add(drive, "name", vd.GetAttribute("name"));
                        Add(drive, "raid-level", "RAID " + vd.GetAttribute("raidLevel"));
                        Add(drive, "size", vd.GetAttribute("size"));
                        Add(drive, "boot-drive", vd.GetAttribute("bootDrive"));
                    }
                    break;
                default:
                    return Status("Unknown request " + what);
            }
            return doc.OuterXml;
        }

        #endregion

        #region Operations

        private string Set(string what)
        {
            Match call = Regex.Match(what, @"^([\w-]+)\((.*)\)$");
            if (!call.Success)
            {
                return SetNetwork(what);
            }
            string[] args = call.Groups[2].Value.Split(',');
            switch (call.Groups[1].Value)
            {
                case "virtualDriveOperation":
                    Dictionary<string, string> named = args.Select(x => x.Split(new[] { "\\:" }, 2, StringSplitOptions.None))
                        .ToDictionary(x => x[0], x => x.Length > 1 ? x[1] : string.Empty);
                    XmlElement controller = Controller(named["controller"]);
                    string id = named["virtual-drive"];
                    switch (named["operation"])
                    {
                        case "create-drive":
                            return CreateDrive(controller, named["raid-level"], named["physical-drives"], named["name"], named["size"], named["write-policy"]);
                        case "delete-drive":
                            return DeleteDrive(controller, id);
                        case "set-boot-drive":
                            return SetBootDrive(controller, id);
                        case "start-initialization":
                            VirtualDrive(controller, id).SetAttribute("initialization", "Initialized");
                            return Status(null);
                    }
                    break;
                case "physicalDriveOperation":
                    return DiskOperation(Controller(args[0]), args[1], args[2], args.Length > 3 ? args[3] : null);
                case "deleteVirtualDrive":
                    return DeleteDrive(Controller(args[0]), args[1]);
                case "createVirtualDrive":
                    Match spec = Regex.Match(args[1], @"^-r(\d+)(.*)$");
                    return CreateDrive(Controller(args[0]), spec.Groups[1].Value, spec.Groups[2].Value, args[3], null, null);
                case "boot-drive":
                    XmlElement owner = Controllers().First(x => VirtualDrives(x).Any(v => "vd" + v.GetAttribute("id") == args[0]));
                    return SetBootDrive(owner, args[0].Substring(2));
                case "setStatePhysicalDrive":
                    return DiskOperation(Controller(args[0]), args[1], "make-ghsp", null);
            }
            return Status("Unknown operation " + call.Groups[1].Value);
        }

        private string CreateDrive(XmlElement controller, string level, string drives, string name, string size, string writePolicy)
        {
            List<List<string>> spans = Regex.Matches(drives, @"\[([^\]]*)\]").Cast<Match>()
                .Select(x => Regex.Matches(x.Groups[1].Value, @"\d+").Cast<Match>().Select(d => d.Value).ToList()).ToList();
            List<string> all = spans.SelectMany(x => x).ToList();
            if (!Levels(controller).Contains(level))
            {
                return Status("RAID level " + level + " is not supported");
            }
            List<XmlElement> disks = all.Select(x => Disks(controller).FirstOrDefault(d => d.GetAttribute("id") == x)).ToList();
            if (disks.Count == 0 || disks.Any(x => x == null || x.GetAttribute("pdStatus") != Unconfigured))
            {
                return Status("Physical drives must exist and be unconfigured good");
            }
            int minimum = level == "1" || level == "10" ? 2 : level == "5" || level == "50" ? 3 : level == "6" || level == "60" ? 4 : 1;
            bool spanned = level.Length == 2;
            if ((spanned && spans.Count < 2) || spans.Any(x => x.Count < minimum) || ((level == "1" || level == "10") && spans.Any(x => x.Count % 2 != 0)))
            {
                return Status("Invalid number of physical drives for RAID " + level);
            }
            int smallest = disks.Min(x => SizeOf(x.GetAttribute("coercedSize")));
            int data = spans.Sum(x => level.EndsWith("1") || level == "10" ? x.Count / 2 : level.EndsWith("5") || level == "50" ? x.Count - 1 : level.EndsWith("6") || level == "60" ? x.Count - 2 : x.Count);
            int capacity = smallest * data;
            int requested = string.IsNullOrEmpty(size) ? capacity : SizeOf(size);
            if (requested <= 0 || requested > capacity)
            {
                return Status("Size is out of range (at most " + capacity + " MB)");
            }
            int id = VirtualDrives(controller).Select(x => int.Parse(x.GetAttribute("id"))).DefaultIfEmpty(-1).Max() + 1;
            XmlElement vd = _tree.Create(controller, "storageVirtualDrive", "vd-" + id);
            vd.SetAttribute("id", id.ToString());
            vd.SetAttribute("name", name);
            vd.SetAttribute("raidLevel", level);
            vd.SetAttribute("size", requested + " MB");
            vd.SetAttribute("drives", drives);
            vd.SetAttribute("writePolicy", writePolicy ?? controller.GetAttribute("defaultWritePolicy"));
            vd.SetAttribute("bootDrive", "false");
            disks.ForEach(x => x.SetAttribute("pdStatus", "Online"));
            return Status(null);
        }

        private string DeleteDrive(XmlElement controller, string id)
        {
            XmlElement vd = VirtualDrive(controller, id);
            foreach (XmlElement disk in Disks(controller).Where(x => (x.GetAttribute("pdStatus") == "Online"
                && Regex.Matches(vd.GetAttribute("drives"), @"\d+").Cast<Match>().Any(m => m.Value == x.GetAttribute("id")))
                || x.GetAttribute("dedicatedTo") == id))
            {
                disk.SetAttribute("pdStatus", Unconfigured);
                disk.RemoveAttribute("dedicatedTo");
            }
            controller.RemoveChild(vd);
            return Status(null);
        }

        private string SetBootDrive(XmlElement controller, string id)
        {
            XmlElement boot = VirtualDrive(controller, id);
            VirtualDrives(controller).ForEach(x => x.SetAttribute("bootDrive", x == boot ? "true" : "false"));
            return Status(null);
        }

        private string DiskOperation(XmlElement controller, string diskId, string operation, string vdId)
        {
            XmlElement disk = Disks(controller).FirstOrDefault(x => x.GetAttribute("id") == diskId);
            if (disk == null)
            {
                return Status("No physical drive " + diskId);
            }
            string state = disk.GetAttribute("pdStatus");
            switch (operation)
            {
                case "clear-foreign-config":
                    Disks(controller).Where(x => x.GetAttribute("pdStatus") == "Foreign Configuration").ToList()
                        .ForEach(x => x.SetAttribute("pdStatus", Unconfigured));
                    return Status(null);
                case "make-ghsp":
                case "make-dhsp":
                    if (state != Unconfigured)
                    {
                        return Status("Physical drive " + diskId + " is " + state);
                    }
                    if (operation == "make-dhsp")
                    {
                        VirtualDrive(controller, vdId);
                        disk.SetAttribute("dedicatedTo", vdId);
                    }
                    disk.SetAttribute("pdStatus", operation == "make-ghsp" ? "Global Hot Spare" : "Dedicated Hot Spare");
                    return Status(null);
            }
            return Status("Unknown operation " + operation);
        }

        /// <summary>
        /// "v4DHCPEnabled:0,v4NetMask:...,v4IPAddr:..." sets the management interface.
        /// </summary>
        private string SetNetwork(string what)
        {
            XmlElement mgmtIf = _tree.Descendants().FirstOrDefault(x => x.Name == "mgmtIf");
            Dictionary<string, string> attributes = new Dictionary<string, string>
            {
                { "v4DHCPEnabled", "dhcpEnable" }, { "v4DNS1", "dnsPreferred" }, { "v4DNS2", "dnsAlternate" },
                { "v4NetMask", "extMask" }, { "v4Gateway", "extGw" }, { "v4IPAddr", "extIp" }
            };
            foreach (string[] pair in what.Split(',').Select(x => x.Split(new[] { ':' }, 2)))
            {
                string attribute;
                if (pair.Length == 2 && attributes.TryGetValue(pair[0], out attribute))
                {
                    mgmtIf.SetAttribute(attribute, attribute == "dhcpEnable" ? (pair[1] == "1" ? "yes" : "no") : pair[1]);
                }
            }
            return Status(null);
        }

        #endregion

        #region Helpers

        private IEnumerable<XmlElement> Controllers()
        {
            return _tree.Descendants().Where(x => x.Name == "storageController");
        }

        private XmlElement Controller(string slot)
        {
            XmlElement controller = Controllers().FirstOrDefault(x => x.GetAttribute("id") == slot);
            if (controller == null)
            {
                throw new ArgumentException("No storage controller " + slot);
            }
            return controller;
        }

        private static List<XmlElement> Disks(XmlElement controller)
        {
            return controller.ChildNodes.OfType<XmlElement>().Where(x => x.Name == "storageLocalDisk").ToList();
        }

        private static List<XmlElement> VirtualDrives(XmlElement controller)
        {
            return controller.ChildNodes.OfType<XmlElement>().Where(x => x.Name == "storageVirtualDrive").ToList();
        }

        private static XmlElement VirtualDrive(XmlElement controller, string id)
        {
            XmlElement vd = VirtualDrives(controller).FirstOrDefault(x => x.GetAttribute("id") == id);
            if (vd == null)
            {
                throw new ArgumentException("No virtual drive " + id);
            }
            return vd;
        }

        private static List<string> Levels(XmlElement controller)
        {
            return controller.GetAttribute("raidLevels").Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        private static int SizeOf(string text)
        {
            int size;
            return int.TryParse(text.Replace("MB", string.Empty).Trim(), out size) ? size : 0;
        }

        private static XmlElement Add(XmlElement parent, string name, string text)
        {
            XmlElement element = parent.OwnerDocument.CreateElement(name);
            if (text != null)
            {
                element.InnerText = text;
            }
            parent.AppendChild(element);
            return element;
        }

        /// <summary>
        /// The answer of an operation: ok, or failed with an error message.
        /// </summary>
        private static string Status(string error)
        {
            return error == null
                ? "<root><status>ok</status></root>"
                : "<root><status>failed</status><errorMsg>" + System.Security.SecurityElement.Escape(error) + "</errorMsg></root>";
        }

        #endregion
    }
}
