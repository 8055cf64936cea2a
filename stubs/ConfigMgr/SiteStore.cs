// Stand-in for a Configuration Manager site's database behind the SMS provider: a plain store of objects (class,
// properties, embedded objects, arrays), kept in one XML file per site server under the folder named by the environment
// variable CONFIGMGR_STUB_DIR (default: the temp folder) and written at every change, so that a second program sees it.
// Classes: the built-in ones declared with [assembly: SiteClass(...)] (key and key generation), the ones a MOF file adds
// (see Mof.cs) and the SMS_R_<architecture> classes discovery data creates (see Ddm.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.ConfigurationManagement.ManagementProvider;

[assembly: SiteClass("SMS_Site", "SiteCode")]
[assembly: SiteClass("SMS_R_System", "ResourceId", Generate = SiteKeyKind.ResourceId)]
[assembly: SiteClass("SMS_Collection", "CollectionID", Generate = SiteKeyKind.SiteCodeId, Counter = "CollectionID")]
[assembly: SiteClass("SMS_CollectionRuleQuery", null)]
[assembly: SiteClass("SMS_CollectionRuleDirect", null)]
[assembly: SiteClass("SMS_MachineSettings", "ResourceID")]
[assembly: SiteClass("SMS_MachineVariable", null)]
[assembly: SiteClass("SMS_Driver", "CI_ID", Generate = SiteKeyKind.Counter, Counter = "CI_ID")]
[assembly: SiteClass("SMS_Driver_Details", null)]
[assembly: SiteClass("SMS_CI_LocalizedProperties", null)]
[assembly: SiteClass("SMS_CIToContent", "ContentID")]
[assembly: SiteClass("SMS_PackageToContent", "ContentID")]
[assembly: SiteClass("SMS_Package", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_DriverPackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_BootImagePackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_ImagePackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_OperatingSystemInstallPackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_SoftwareUpdatesPackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_DeviceSettingPackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_TaskSequencePackage", "PackageID", Generate = SiteKeyKind.SiteCodeId, Counter = "PackageID")]
[assembly: SiteClass("SMS_ObjectContainerNode", "ContainerNodeID", Generate = SiteKeyKind.Counter, Counter = "ContainerNodeID")]
[assembly: SiteClass("SMS_ObjectContainerItem", "MemberID", Generate = SiteKeyKind.Counter, Counter = "MemberID")]
[assembly: SiteClass("SMS_CategoryInstance", "CategoryInstanceID", Generate = SiteKeyKind.Counter, Counter = "CategoryInstanceID")]
[assembly: SiteClass("SMS_Category_LocalizedProperties", null)]
[assembly: SiteClass("SMS_Advertisement", "AdvertisementID", Generate = SiteKeyKind.SiteCodeId, Counter = "AdvertisementID")]
[assembly: SiteClass("SMS_DistributionPoint", "NALPath")]
[assembly: SiteClass("SMS_SystemResourceList", "NALPath")]
[assembly: SiteClass("SMS_StatusMessage", "RecordID")]

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>How the key of a built-in class is assigned on its first Put.</summary>
    public enum SiteKeyKind
    {
        /// <summary>The caller sets the key.</summary>
        None,
        /// <summary>A resource id (16777220, 16777221, …), shared by every resource class.</summary>
        ResourceId,
        /// <summary>An integer from the class's counter (1, 2, …).</summary>
        Counter,
        /// <summary>Site code and five hex digits (e.g. CAL00010).</summary>
        SiteCodeId
    }

    /// <summary>
    /// Declares a built-in class of the stand-in site: its key property and how the key is assigned.
    /// Add one with <c>[assembly: SiteClass("SMS_X", "KeyProperty", Generate = SiteKeyKind.Counter, Counter = "KeyProperty")]</c>
    /// in any file of this project.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class SiteClassAttribute : Attribute
    {
        public SiteClassAttribute(string name, string key)
        {
            Name = name;
            Key = key;
        }

        public string Name { get; private set; }

        public string Key { get; private set; }

        public SiteKeyKind Generate { get; set; }

        /// <summary>Name of the counter the key is drawn from (classes may share one).</summary>
        public string Counter { get; set; }
    }

    /// <summary>Value types of the site's properties.</summary>
    internal enum SiteValueType
    {
        /// <summary>
        /// The store has only these six value types, unlike WMI, whose CIM types also include
        /// real32, real64, char16 and reference. TypeOf files any other value, such as a double,
        /// under String.
        /// </summary>
        String,
        Integer,
        Long,
        Boolean,
        DateTime,
        Object
    }

    /// <summary>A property of a site object. Arrays hold a List&lt;object&gt;; embedded objects are SiteInstances.</summary>
    internal sealed class SiteProperty
    {
        public string Name;
        public SiteValueType Type;
        public bool IsArray;
        public object Value;

        public SiteProperty Clone()
        {
            SiteProperty copy = new SiteProperty { Name = Name, Type = Type, IsArray = IsArray };
            if (Value is List<object>)
            {
                copy.Value = ((List<object>)Value).Select(v => v is SiteInstance ? ((SiteInstance)v).Clone() : v).ToList();
            }
            else
            {
                copy.Value = Value is SiteInstance ? ((SiteInstance)Value).Clone() : Value;
            }
            return copy;
        }
    }

    /// <summary>An object of the site (stored, new, or embedded in another one).</summary>
    internal sealed class SiteInstance
    {
        public string ClassName;

        /// <summary>Store id of a stored object; null for new and embedded objects.</summary>
        public string Id;

        public readonly Dictionary<string, SiteProperty> Properties = new Dictionary<string, SiteProperty>(StringComparer.OrdinalIgnoreCase);

        public SiteInstance(string className)
        {
            ClassName = className;
        }

        public SiteInstance Clone()
        {
            SiteInstance copy = new SiteInstance(ClassName) { Id = Id };
            foreach (SiteProperty property in Properties.Values)
            {
                copy.Properties[property.Name] = property.Clone();
            }
            return copy;
        }

        /// <summary>Value of a property, or null.</summary>
        public object this[string name]
        {
            get
            {
                SiteProperty property;
                return Properties.TryGetValue(name, out property) ? property.Value : null;
            }
        }

        /// <summary>Sets a scalar or array value, keeping the declared type of an existing property.</summary>
        public void Set(string name, object value, SiteValueType type, bool isArray = false)
        {
            SiteProperty property;
            if (!Properties.TryGetValue(name, out property))
            {
                property = new SiteProperty { Name = name, Type = type, IsArray = isArray };
                Properties[name] = property;
            }
            property.Value = value;
        }

        public string GetString(string name)
        {
            return SiteValues.ToStringValue(this[name]);
        }
    }

    /// <summary>Schema of a class known to the site.</summary>
    internal sealed class SiteClass
    {
        public string Name;
        public string Key;
        public SiteKeyKind Generate;
        public string Counter;

        /// <summary>Declared properties (MOF classes only; empty means any property is accepted).</summary>
        public readonly Dictionary<string, SiteProperty> Schema = new Dictionary<string, SiteProperty>(StringComparer.OrdinalIgnoreCase);

        /// <summary>"builtin", "mof" or "ddm".</summary>
        public string Source;

        public IEnumerable<string> Keys
        {
            get { return string.IsNullOrEmpty(Key) ? new string[0] : Key.Split(','); }
        }
    }

    /// <summary>Conversions between the site's values and the provider's typed accessors.</summary>
    internal static class SiteValues
    {
        public static string ToStringValue(object value)
        {
            if (value == null)
            {
                return null;
            }
            if (value is bool)
            {
                return (bool)value ? "true" : "false";
            }
            if (value is DateTime)
            {
                // WMI datetimes end in a sign and the UTC offset in minutes. This stub always
                // writes +000 and does not shift the value, so a local DateTime comes out with its
                // local clock reading but labelled as UTC.
                return ((DateTime)value).ToString("yyyyMMddHHmmss.ffffff+000", CultureInfo.InvariantCulture);
            }
            if (value is List<object>)
            {
                return string.Join(",", ((List<object>)value).Select(ToStringValue));
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public static long ToLong(object value)
        {
            if (value == null)
            {
                return 0;
            }
            if (value is bool)
            {
                return (bool)value ? 1 : 0;
            }
            if (value is long || value is int)
            {
                return Convert.ToInt64(value);
            }
            long result;
            return long.TryParse(ToStringValue(value), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : 0;
        }

        public static bool ToBool(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            string text = ToStringValue(value);
            return text != null && (string.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1");
        }

        /// <summary>Converts a value to the given type (used where a class declares the type).</summary>
        public static object ConvertTo(object value, SiteValueType type)
        {
            if (value == null || value is SiteInstance)
            {
                return value;
            }
            switch (type)
            {
                case SiteValueType.String:
                    return ToStringValue(value);
                case SiteValueType.Integer:
                case SiteValueType.Long:
                    return ToLong(value);
                case SiteValueType.Boolean:
                    return ToBool(value);
                case SiteValueType.DateTime:
                    return value is DateTime ? value : DateTime.Parse(ToStringValue(value), CultureInfo.InvariantCulture);
                default:
                    return value;
            }
        }

        public static SiteValueType TypeOf(object value)
        {
            if (value is bool)
            {
                return SiteValueType.Boolean;
            }
            if (value is int || value is uint || value is short || value is ushort || value is byte)
            {
                return SiteValueType.Integer;
            }
            if (value is long || value is ulong)
            {
                return SiteValueType.Long;
            }
            if (value is DateTime)
            {
                return SiteValueType.DateTime;
            }
            if (value is SiteInstance || value is IResultObject)
            {
                return SiteValueType.Object;
            }
            return SiteValueType.String;
        }
    }

    /// <summary>
    /// The objects of one site server, persisted in &lt;CONFIGMGR_STUB_DIR&gt;/&lt;server&gt;.site.xml.
    /// Every operation runs under the store's lock, on the file's latest content.
    /// </summary>
    internal sealed class SiteStore
    {
        private const string DefaultSiteCode = "CAL";
        private static readonly Dictionary<string, SiteStore> stores = new Dictionary<string, SiteStore>(StringComparer.OrdinalIgnoreCase);
        private static Dictionary<string, SiteClass> builtInClasses;

        private readonly List<SiteInstance> instances = new List<SiteInstance>();
        private readonly Dictionary<string, SiteClass> classes = new Dictionary<string, SiteClass>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, long> counters = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);
        private DateTime loadedWriteTime = DateTime.MinValue;
        private long loadedLength = -1;

        private SiteStore(string serverName, string filePath)
        {
            ServerName = serverName;
            FilePath = filePath;
        }

        public string ServerName { get; private set; }

        public string SiteCode { get; private set; }

        public string FilePath { get; private set; }

        /// <summary>Folder of the store files.</summary>
        public static string StoreDirectory
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("CONFIGMGR_STUB_DIR");
                return string.IsNullOrEmpty(dir) ? Path.GetTempPath() : dir;
            }
        }

        /// <summary>Runs an operation on the store's latest content and writes the store afterwards.</summary>
        public T Write<T>(Func<SiteStore, T> operation)
        {
            lock (this)
            {
                Refresh();
                T result = operation(this);
                Save();
                return result;
            }
        }

        /// <summary>Runs a reading operation on the store's latest content.</summary>
        public T Read<T>(Func<SiteStore, T> operation)
        {
            lock (this)
            {
                Refresh();
                return operation(this);
            }
        }

        /// <summary>The store of a site server ("." and "localhost" are this machine); created on first use.</summary>
        public static SiteStore Open(string serverName)
        {
            if (string.IsNullOrEmpty(serverName) || serverName == "." || string.Equals(serverName, "localhost", StringComparison.OrdinalIgnoreCase))
            {
                serverName = Environment.MachineName;
            }
            string filePath = Path.Combine(StoreDirectory, serverName.ToLowerInvariant() + ".site.xml");
            lock (stores)
            {
                SiteStore store;
                if (!stores.TryGetValue(filePath, out store))
                {
                    store = new SiteStore(serverName, filePath);
                    stores[filePath] = store;
                }
                lock (store)
                {
                    store.Refresh();
                    if (store.SiteCode == null)
                    {
                        string siteCode = Environment.GetEnvironmentVariable("CONFIGMGR_STUB_SITECODE");
                        store.SiteCode = string.IsNullOrEmpty(siteCode) ? DefaultSiteCode : siteCode;
                        store.Save();
                    }
                }
                return store;
            }
        }

        #region Classes

        private static Dictionary<string, SiteClass> BuiltInClasses
        {
            get
            {
                if (builtInClasses == null)
                {
                    Dictionary<string, SiteClass> result = new Dictionary<string, SiteClass>(StringComparer.OrdinalIgnoreCase);
                    foreach (SiteClassAttribute attribute in typeof(SiteStore).Assembly.GetCustomAttributes(typeof(SiteClassAttribute), false))
                    {
                        result[attribute.Name] = new SiteClass
                        {
                            Name = attribute.Name,
                            Key = attribute.Key,
                            Generate = attribute.Generate,
                            Counter = attribute.Counter ?? attribute.Key,
                            Source = "builtin"
                        };
                    }
                    builtInClasses = result;
                }
                return builtInClasses;
            }
        }

        /// <summary>The class of the given name, or null when the site does not know it.</summary>
        public SiteClass FindClass(string className)
        {
            SiteClass siteClass;
            if (classes.TryGetValue(className, out siteClass) || BuiltInClasses.TryGetValue(className, out siteClass))
            {
                return siteClass;
            }
            // In this stub, any name that appears as the class of a stored object counts as a
            // known class, even without a definition. WMI, by contrast, only holds instances of
            // classes that are defined in the namespace.
            if (SiteMethods.IsVirtualClass(className) || instances.Any(i => string.Equals(i.ClassName, className, StringComparison.OrdinalIgnoreCase)))
            {
                return new SiteClass { Name = className, Source = "builtin" };
            }
            return null;
        }

        /// <summary>The class, or an "Invalid class" error.</summary>
        public SiteClass RequireClass(string className)
        {
            SiteClass siteClass = FindClass(className);
            if (siteClass == null)
            {
                throw new SmsQueryException("Invalid class " + className, System.Management.ManagementStatus.InvalidClass, 0,
                    "The site does not know the class " + className);
            }
            return siteClass;
        }

        /// <summary>Adds or replaces a class of the site (MOF compiler, discovery).</summary>
        public void DefineClass(SiteClass siteClass)
        {
            classes[siteClass.Name] = siteClass;
        }

        /// <summary>Removes a class and its objects.</summary>
        public void DeleteClass(string className)
        {
            classes.Remove(className);
            instances.RemoveAll(i => string.Equals(i.ClassName, className, StringComparison.OrdinalIgnoreCase));
        }

        #endregion

        #region Objects

        /// <summary>Stored objects of a class (not copies; clone before handing out).</summary>
        public IEnumerable<SiteInstance> Stored(string className)
        {
            return instances.Where(i => string.Equals(i.ClassName, className, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Objects a query over the class sees: the stored ones, or those a virtual class computes.</summary>
        public IEnumerable<SiteInstance> InstancesOf(string className)
        {
            RequireClass(className);
            IEnumerable<SiteInstance> computed = SiteMethods.ComputeVirtualClass(this, className);
            return computed ?? Stored(className).ToList();
        }

        public SiteInstance FindById(string id)
        {
            return instances.FirstOrDefault(i => i.Id == id);
        }

        /// <summary>Stored object whose key properties equal those of the given object.</summary>
        public SiteInstance FindByKey(SiteInstance instance)
        {
            SiteClass siteClass = FindClass(instance.ClassName);
            if (siteClass == null || !siteClass.Keys.Any())
            {
                return null;
            }
            return Stored(instance.ClassName).FirstOrDefault(stored => siteClass.Keys.All(key =>
                instance[key] != null && string.Equals(stored.GetString(key), instance.GetString(key), StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>Next value of a named counter.</summary>
        public long NextCounter(string name, long first)
        {
            long value;
            if (!counters.TryGetValue(name, out value))
            {
                value = first - 1;
            }
            counters[name] = ++value;
            return value;
        }

        /// <summary>
        /// Writes an object (create or update): assigns generated keys of new objects and checks MOF-declared properties.
        /// The given object receives its id and keys.
        /// </summary>
        public void Put(SiteInstance instance)
        {
            SiteClass siteClass = RequireClass(instance.ClassName);
            foreach (SiteProperty property in instance.Properties.Values)
            {
                SiteProperty declared;
                // A class with no declared properties accepts any property name here. That covers
                // the built-in classes and the discovery classes. In WMI, by contrast, writing a
                // property the class does not declare fails with a Not found error. So objects of
                // those classes can carry names the real provider would reject.
                if (siteClass.Schema.Count > 0 && !siteClass.Schema.TryGetValue(property.Name, out declared))
                {
                    throw new SmsQueryException("Not found", System.Management.ManagementStatus.NotFound, 0,
                        "Property " + property.Name + " is not a property of " + instance.ClassName);
                }
            }

            SiteInstance stored = instance.Id != null ? FindById(instance.Id) : FindByKey(instance);
            bool isNew = stored == null;
            if (isNew)
            {
                foreach (string key in siteClass.Keys)
                {
                    object current = instance[key];
                    bool unset = current == null || (current is string ? (string)current == string.Empty : SiteValues.ToLong(current) == 0);
                    if (siteClass.Generate != SiteKeyKind.None && unset)
                    {
                        AssignKey(siteClass, key, instance);
                    }
                }
                foreach (string key in siteClass.Keys)
                {
                    if (instance[key] == null)
                    {
                        throw new SmsQueryException("Invalid object path", System.Management.ManagementStatus.InvalidObjectPath, 0,
                            "Key " + key + " of " + instance.ClassName + " is not set");
                    }
                }
                instance.Id = Guid.NewGuid().ToString("N");
                stored = new SiteInstance(instance.ClassName) { Id = instance.Id };
                instances.Add(stored);
            }
            else
            {
                instance.Id = stored.Id;
            }

            stored.Properties.Clear();
            foreach (SiteProperty property in instance.Properties.Values)
            {
                stored.Properties[property.Name] = property.Clone();
            }
            if (isNew)
            {
                SiteMethods.RunInsertedHook(this, stored, instance);
            }
        }

        private void AssignKey(SiteClass siteClass, string key, SiteInstance instance)
        {
            switch (siteClass.Generate)
            {
                case SiteKeyKind.ResourceId:
                    instance.Set(key, NextCounter("ResourceId", 16777220), SiteValueType.Integer);
                    break;
                case SiteKeyKind.Counter:
                    instance.Set(key, NextCounter(siteClass.Counter, 1), SiteValueType.Integer);
                    break;
                case SiteKeyKind.SiteCodeId:
                    instance.Set(key, SiteCode + NextCounter(siteClass.Counter, 16).ToString("X5", CultureInfo.InvariantCulture), SiteValueType.String);
                    break;
            }
        }

        /// <summary>Adds an object as it is (discovery, method side effects); returns the stored object.</summary>
        public SiteInstance Add(SiteInstance instance)
        {
            SiteInstance copy = instance.Clone();
            Put(copy);
            instance.Id = copy.Id;
            return FindById(copy.Id);
        }

        public bool Delete(SiteInstance instance)
        {
            SiteInstance stored = instance.Id != null ? FindById(instance.Id) : FindByKey(instance);
            if (stored == null)
            {
                return false;
            }
            instances.Remove(stored);
            SiteMethods.RunDeletedHook(this, stored);
            return true;
        }

        #endregion

        #region File

        /// <summary>Reloads the file when another program (or store object) changed it.</summary>
        public void Refresh()
        {
            FileInfo file = new FileInfo(FilePath);
            if (!file.Exists)
            {
                return;
            }
            if (file.LastWriteTimeUtc == loadedWriteTime && file.Length == loadedLength)
            {
                return;
            }
            XmlDocument doc = new XmlDocument();
            using (FileStream stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc.Load(stream);
            }
            XmlElement root = doc.DocumentElement;
            SiteCode = root.GetAttribute("SiteCode");
            counters.Clear();
            classes.Clear();
            instances.Clear();
            foreach (XmlElement element in root.SelectNodes("Counter"))
            {
                counters[element.GetAttribute("Name")] = long.Parse(element.GetAttribute("Value"), CultureInfo.InvariantCulture);
            }
            foreach (XmlElement element in root.SelectNodes("Class"))
            {
                SiteClass siteClass = new SiteClass
                {
                    Name = element.GetAttribute("Name"),
                    Key = element.HasAttribute("Key") ? element.GetAttribute("Key") : null,
                    Source = element.GetAttribute("Source"),
                    Generate = element.HasAttribute("Generate") ? (SiteKeyKind)Enum.Parse(typeof(SiteKeyKind), element.GetAttribute("Generate")) : SiteKeyKind.None,
                    Counter = element.HasAttribute("Counter") ? element.GetAttribute("Counter") : null
                };
                foreach (XmlElement propertyElement in element.SelectNodes("Property"))
                {
                    SiteProperty property = ReadPropertyHeader(propertyElement);
                    siteClass.Schema[property.Name] = property;
                }
                classes[siteClass.Name] = siteClass;
            }
            foreach (XmlElement element in root.SelectNodes("Instance"))
            {
                instances.Add(ReadInstance(element));
            }
            loadedWriteTime = file.LastWriteTimeUtc;
            loadedLength = file.Length;
        }

        /// <summary>Writes the whole store to its file.</summary>
        public void Save()
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("Site");
            root.SetAttribute("Server", ServerName);
            root.SetAttribute("SiteCode", SiteCode);
            doc.AppendChild(root);
            foreach (KeyValuePair<string, long> counter in counters)
            {
                XmlElement element = doc.CreateElement("Counter");
                element.SetAttribute("Name", counter.Key);
                element.SetAttribute("Value", counter.Value.ToString(CultureInfo.InvariantCulture));
                root.AppendChild(element);
            }
            foreach (SiteClass siteClass in classes.Values)
            {
                XmlElement element = doc.CreateElement("Class");
                element.SetAttribute("Name", siteClass.Name);
                if (!string.IsNullOrEmpty(siteClass.Key))
                {
                    element.SetAttribute("Key", siteClass.Key);
                }
                element.SetAttribute("Source", siteClass.Source ?? string.Empty);
                if (siteClass.Generate != SiteKeyKind.None)
                {
                    element.SetAttribute("Generate", siteClass.Generate.ToString());
                    element.SetAttribute("Counter", siteClass.Counter);
                }
                foreach (SiteProperty property in siteClass.Schema.Values)
                {
                    element.AppendChild(WritePropertyHeader(doc, property));
                }
                root.AppendChild(element);
            }
            foreach (SiteInstance instance in instances)
            {
                root.AppendChild(WriteInstance(doc, instance, "Instance"));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
            string temp = FilePath + "." + Guid.NewGuid().ToString("N") + ".tmp";
            doc.Save(temp);
            if (File.Exists(FilePath))
            {
                File.Replace(temp, FilePath, null);
            }
            else
            {
                File.Move(temp, FilePath);
            }
            FileInfo file = new FileInfo(FilePath);
            loadedWriteTime = file.LastWriteTimeUtc;
            loadedLength = file.Length;
        }

        private static SiteProperty ReadPropertyHeader(XmlElement element)
        {
            return new SiteProperty
            {
                Name = element.GetAttribute("Name"),
                Type = (SiteValueType)Enum.Parse(typeof(SiteValueType), element.GetAttribute("Type")),
                IsArray = element.GetAttribute("Array") == "true"
            };
        }

        private static XmlElement WritePropertyHeader(XmlDocument doc, SiteProperty property)
        {
            XmlElement element = doc.CreateElement("Property");
            element.SetAttribute("Name", property.Name);
            element.SetAttribute("Type", property.Type.ToString());
            if (property.IsArray)
            {
                element.SetAttribute("Array", "true");
            }
            return element;
        }

        private static SiteInstance ReadInstance(XmlElement element)
        {
            SiteInstance instance = new SiteInstance(element.GetAttribute("Class"));
            if (element.HasAttribute("Id"))
            {
                instance.Id = element.GetAttribute("Id");
            }
            foreach (XmlElement propertyElement in element.SelectNodes("Property"))
            {
                SiteProperty property = ReadPropertyHeader(propertyElement);
                List<object> values = new List<object>();
                foreach (XmlElement valueElement in propertyElement.ChildNodes.OfType<XmlElement>())
                {
                    values.Add(valueElement.Name == "Object" ? ReadInstance(valueElement) : ReadValue(valueElement.InnerText, property.Type));
                }
                if (property.IsArray)
                {
                    property.Value = values;
                }
                else
                {
                    property.Value = values.Count > 0 ? values[0] : null;
                }
                instance.Properties[property.Name] = property;
            }
            return instance;
        }

        private static object ReadValue(string text, SiteValueType type)
        {
            switch (type)
            {
                case SiteValueType.Integer:
                case SiteValueType.Long:
                    return long.Parse(text, CultureInfo.InvariantCulture);
                case SiteValueType.Boolean:
                    return text == "true";
                case SiteValueType.DateTime:
                    return DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                default:
                    return text;
            }
        }

        private static XmlElement WriteInstance(XmlDocument doc, SiteInstance instance, string elementName)
        {
            XmlElement element = doc.CreateElement(elementName);
            element.SetAttribute("Class", instance.ClassName);
            if (instance.Id != null)
            {
                element.SetAttribute("Id", instance.Id);
            }
            foreach (SiteProperty property in instance.Properties.Values)
            {
                XmlElement propertyElement = WritePropertyHeader(doc, property);
                IEnumerable<object> values = property.IsArray ? (IEnumerable<object>)(property.Value as List<object> ?? new List<object>())
                                                              : (property.Value == null ? new object[0] : new[] { property.Value });
                foreach (object value in values)
                {
                    if (value is SiteInstance)
                    {
                        propertyElement.AppendChild(WriteInstance(doc, (SiteInstance)value, "Object"));
                    }
                    else
                    {
                        XmlElement valueElement = doc.CreateElement("Value");
                        valueElement.InnerText = value is DateTime ? ((DateTime)value).ToString("o", CultureInfo.InvariantCulture)
                                                                   : SiteValues.ToStringValue(value);
                        propertyElement.AppendChild(valueElement);
                    }
                }
                element.AppendChild(propertyElement);
            }
            return element;
        }

        #endregion
    }
}
