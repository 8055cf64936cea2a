// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product:
// managed objects, the inConfig container and their XML form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace Calranex.Imc
{
    /// <summary>
    /// Which properties an object writes into its XML.
    /// </summary>
    public enum WriteXmlOption
    {
        /// <summary>Every property the object holds.</summary>
        All,

        /// <summary>Only the properties that were assigned (plus dn, rn and status): what is sent to the controller.</summary>
        Dirty
    }

    /// <summary>
    /// An object of the controller's management tree: an XML element whose attributes are its properties
    /// (a property's name with a lower-case first letter) and whose child elements are its children.
    /// </summary>
    public class ManagedObject
    {
        #region Fields

        private static Dictionary<string, Type> _classes;

        private readonly string _classId;
        private readonly List<string> _names = new List<string>();
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();
        private readonly HashSet<string> _dirty = new HashSet<string>();
        private readonly List<ManagedObject> _children = new List<ManagedObject>();

        #endregion

        #region Constructors

        /// <summary>
        /// Creates an object of the given class (the element name).
        /// </summary>
        public ManagedObject(string classId)
        {
            _classId = classId;
        }

        #endregion

        #region Properties

        public string Dn
        {
            get { return GetValue("dn"); }
            set { SetValue("dn", value); }
        }

        /// <summary>
        /// The relative name; the last part of the dn when the object holds no rn.
        /// </summary>
        public string Rn
        {
            get
            {
                string rn = GetValue("rn");
                if (string.IsNullOrEmpty(rn) && !string.IsNullOrEmpty(Dn))
                {
                    rn = Dn.Substring(Dn.LastIndexOf('/') + 1);
                }
                return rn;
            }
            set { SetValue("rn", value); }
        }

        public string Status
        {
            get { return GetValue("status"); }
            set { SetValue("status", value); }
        }

        #endregion

        #region Public methods

        public void AddChild(ManagedObject child)
        {
            _children.Add(child);
        }

        public IEnumerable<ManagedObject> GetChild()
        {
            return _children.ToList();
        }

        public IEnumerable<T> GetChild<T>() where T : ManagedObject
        {
            return _children.OfType<T>().ToList();
        }

        /// <summary>
        /// Makes every property the object holds count as assigned, so that all of them are sent.
        /// </summary>
        public void MarkDirty()
        {
            foreach (string name in _names)
            {
                _dirty.Add(name);
            }
        }

        public string ToXml()
        {
            return ToXml(WriteXmlOption.All);
        }

        public string ToXml(WriteXmlOption option)
        {
            return XmlText(writer => WriteXml(writer, option));
        }

        /// <summary>
        /// Writes the object and its children as XML elements.
        /// </summary>
        public void WriteXml(XmlWriter writer, WriteXmlOption option)
        {
            writer.WriteStartElement(_classId);
            foreach (string name in _names)
            {
                bool always = name == "dn" || name == "rn" || name == "status";
                if (option == WriteXmlOption.All || _dirty.Contains(name) || (always && !string.IsNullOrEmpty(_values[name])))
                {
                    writer.WriteAttributeString(name, _values[name]);
                }
            }
            foreach (ManagedObject child in _children)
            {
                child.WriteXml(writer, option);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Builds the object an XML element stands for: of its class when the SDK knows the element name,
        /// a generic object keeping every attribute otherwise; with its child elements as children.
        /// </summary>
        /// <param name="element">The element</param>
        /// <param name="dirty">True when the properties count as assigned (objects to send)</param>
        public static ManagedObject FromXml(XmlElement element, bool dirty)
        {
            Type type;
            ManagedObject mo = Classes.TryGetValue(element.Name, out type)
                ? (ManagedObject)Activator.CreateInstance(type)
                : new ManagedObject(element.Name);
            foreach (XmlAttribute attribute in element.Attributes)
            {
                mo.SetValue(attribute.Name, attribute.Value);
                if (!dirty)
                {
                    mo._dirty.Remove(attribute.Name);
                }
            }
            foreach (XmlElement child in element.ChildNodes.OfType<XmlElement>())
            {
                mo.AddChild(FromXml(child, dirty));
            }
            return mo;
        }

        #endregion

        #region Protected methods

        protected string GetValue(string name)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : null;
        }

        protected void SetValue(string name, string value)
        {
            if (value == null)
            {
                _names.Remove(name);
                _values.Remove(name);
                _dirty.Remove(name);
                return;
            }
            if (!_values.ContainsKey(name))
            {
                _names.Add(name);
            }
            _values[name] = value;
            _dirty.Add(name);
        }

        protected uint GetUInt(string name)
        {
            uint value;
            return uint.TryParse(GetValue(name), out value) ? value : 0;
        }

        protected void SetUInt(string name, uint value)
        {
            SetValue(name, value.ToString());
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The XML fragment (without declaration) a writing produces: the text form of objects and containers.
        /// </summary>
        internal static string XmlText(Action<XmlWriter> write)
        {
            StringBuilder builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
            {
                write(writer);
            }
            return builder.ToString();
        }

        /// <summary>
        /// The SDK's classes by class id.
        /// </summary>
        private static Dictionary<string, Type> Classes
        {
            get
            {
                if (_classes == null)
                {
                    Dictionary<string, Type> classes = new Dictionary<string, Type>();
                    foreach (Type type in typeof(ManagedObject).Assembly.GetTypes())
                    {
                        FieldInfo classId = type.GetField("ClassId", BindingFlags.Public | BindingFlags.Static);
                        if (type.IsSubclassOf(typeof(ManagedObject)) && classId != null)
                        {
                            classes[(string)classId.GetValue(null)] = type;
                        }
                    }
                    _classes = classes;
                }
                return _classes;
            }
        }

        #endregion
    }

    /// <summary>
    /// A list of managed objects: the inConfig of a configuration call, and the outConfig(s) of a response.
    /// </summary>
    public class ConfigConfig
    {
        private readonly List<ManagedObject> _children = new List<ManagedObject>();
        private readonly string _name;

        public ConfigConfig() : this("inConfig")
        {
        }

        public ConfigConfig(string name)
        {
            _name = name;
        }

        public void AddChild(ManagedObject child)
        {
            _children.Add(child);
        }

        public IEnumerable<T> GetChild<T>() where T : ManagedObject
        {
            return _children.OfType<T>().ToList();
        }

        public int GetChildCount()
        {
            return _children.Count;
        }

        /// <summary>
        /// The objects and all their descendants.
        /// </summary>
        internal IEnumerable<ManagedObject> Descendants()
        {
            Stack<ManagedObject> stack = new Stack<ManagedObject>(_children.AsEnumerable().Reverse());
            while (stack.Count > 0)
            {
                ManagedObject mo = stack.Pop();
                yield return mo;
                foreach (ManagedObject child in mo.GetChild().Reverse())
                {
                    stack.Push(child);
                }
            }
        }

        public string ToXml()
        {
            return ToXml(WriteXmlOption.All);
        }

        public string ToXml(WriteXmlOption option)
        {
            return ManagedObject.XmlText(writer => WriteXml(writer, option));
        }

        internal void WriteXml(XmlWriter writer, WriteXmlOption option)
        {
            writer.WriteStartElement(_name);
            foreach (ManagedObject child in _children)
            {
                child.WriteXml(writer, option);
            }
            writer.WriteEndElement();
        }

        /// <summary>
        /// Adds the objects an XML text holds: either one object element or a container (such as inConfig) of them.
        /// The loaded properties count as assigned.
        /// </summary>
        public void LoadFromXml(XmlReader reader, ImcHandle handle)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(reader);
            XmlElement root = doc.DocumentElement;
            if (root == null)
            {
                return;
            }
            if (root.Name == _name || root.Name == "inConfig" || root.Name == "outConfig" || root.Name == "outConfigs")
            {
                foreach (XmlElement child in root.ChildNodes.OfType<XmlElement>())
                {
                    AddChild(ManagedObject.FromXml(child, true));
                }
            }
            else
            {
                AddChild(ManagedObject.FromXml(root, true));
            }
        }

        /// <summary>
        /// Reads the objects of a response container element (not counting as assigned).
        /// </summary>
        internal static ConfigConfig FromResponse(XmlElement container, string name)
        {
            ConfigConfig config = new ConfigConfig(name);
            if (container != null)
            {
                foreach (XmlElement child in container.ChildNodes.OfType<XmlElement>())
                {
                    config.AddChild(ManagedObject.FromXml(child, false));
                }
            }
            return config;
        }
    }
}
