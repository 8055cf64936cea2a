// Stand-in for the Configuration Manager SDK's connection manager and its WQL query engine
// (Microsoft.ConfigurationManagement.ManagementProvider[.WqlQueryEngine]): connecting to a site server, objects,
// embedded objects, arrays, methods and queries, all served by the plain site of SiteStore.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Management;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>
    /// A connection to the SMS provider of a site server.
    /// </summary>
    public abstract class ConnectionManagerBase : IDisposable
    {
        /// <summary>Quote style for <see cref="EscapeQueryString"/>.</summary>
        public enum EscapeQuoteType
        {
            SingleQuote,
            DoubleQuote
        }

        protected ConnectionManagerBase(SmsNamedValuesDictionary namedValues)
        {
            NamedValueDictionary = namedValues ?? new SmsNamedValuesDictionary();
            QueryProcessor = new WqlQueryProcessor(this);
        }

        public SmsNamedValuesDictionary NamedValueDictionary { get; private set; }

        public QueryProcessorBase QueryProcessor { get; private set; }

        /// <summary>The connected site.</summary>
        internal SiteStore Site { get; set; }

        internal SiteStore RequireSite()
        {
            if (Site == null)
            {
                throw new SmsConnectionException("The connection manager is not connected to a site server");
            }
            return Site;
        }

        /// <summary>Gets an object by its path, e.g. <c>SMS_Package.PackageID='CAL00010'</c>; throws when there is none.</summary>
        public virtual IResultObject GetInstance(string objectPath)
        {
            string className;
            Dictionary<string, string> keys = Wql.ParseObjectPath(objectPath, out className);
            SiteInstance found = RequireSite().Read(site =>
            {
                IEnumerable<SiteInstance> candidates = site.InstancesOf(className);
                SiteInstance match = candidates.FirstOrDefault(i => keys.All(k => Wql.ValuesEqual(i[k.Key], k.Value)));
                return match == null ? null : match.Clone();
            });
            if (found == null)
            {
                throw new SmsQueryException("Not found", ManagementStatus.NotFound, 0, "No object " + objectPath);
            }
            return new WqlResultObject(this, found);
        }

        /// <summary>A new object of a class; it is stored by Put.</summary>
        public virtual IResultObject CreateInstance(string className)
        {
            string name = RequireSite().Read(site => site.RequireClass(className).Name);
            return new WqlResultObject(this, new SiteInstance(name));
        }

        /// <summary>A new object with the properties of an object a method returned.</summary>
        public virtual IResultObject CreateInstance(object managementBaseObject)
        {
            WqlResultObject source = managementBaseObject as WqlResultObject;
            if (source == null)
            {
                throw new ArgumentException("Not an object of this site", "managementBaseObject");
            }
            SiteInstance copy = source.Instance.Clone();
            copy.Id = null;
            return new WqlResultObject(this, copy);
        }

        /// <summary>A new object to be embedded in another one.</summary>
        public virtual IResultObject CreateEmbeddedObjectInstance(string className)
        {
            RequireSite();
            // The class name is not looked up, unlike CreateInstance above, so an embedded object
            // of any class name is made here; the SDK fails for a class the provider does not
            // define.
            return new WqlResultObject(this, new SiteInstance(className)) { IsEmbedded = true };
        }

        /// <summary>Runs a static method of a class.</summary>
        public virtual IResultObject ExecuteMethod(string className, string methodName, Dictionary<string, object> methodParameters)
        {
            return SiteMethods.Execute(this, className, methodName, null, methodParameters);
        }

        /// <summary>True when the query is in the WQL the site understands and names classes it knows.</summary>
        public virtual bool IsQueryValid(string query)
        {
            try
            {
                WqlQuery parsed = Wql.Parse(query);
                return RequireSite().Read(site => parsed.Classes.All(c => site.FindClass(c) != null));
            }
            catch (SmsException)
            {
                return false;
            }
        }

        /// <summary>Escapes backslashes and the given quote for a WQL string literal.</summary>
        public virtual string EscapeQueryString(string query, EscapeQuoteType quoteType)
        {
            if (query == null)
            {
                return null;
            }
            string escaped = query.Replace("\\", "\\\\");
            return quoteType == EscapeQuoteType.DoubleQuote ? escaped.Replace("\"", "\\\"") : escaped.Replace("'", "\\'");
        }

        /// <summary>
        /// An empty body: the site stays connected and usable after Close, while the SDK's Close
        /// releases the connection to the provider.
        /// </summary>
        public virtual void Close()
        {
        }

        public void Dispose()
        {
            Close();
        }
    }
}

namespace Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine
{
    /// <summary>
    /// Connection manager for the SMS provider. Connect fills ServerName and ConnectedSiteCode.
    /// </summary>
    public class WqlConnectionManager : ConnectionManagerBase
    {
        public WqlConnectionManager()
            : this(new SmsNamedValuesDictionary())
        {
        }

        public WqlConnectionManager(SmsNamedValuesDictionary namedValues)
            : base(namedValues)
        {
        }

        /// <summary>Connects to the site server as the current user.</summary>
        public bool Connect(string configMgrServerPath)
        {
            return Connect(configMgrServerPath, null, null);
        }

        /// <summary>Connects to the site server; credentials are refused for this machine, as WMI does.</summary>
        public bool Connect(string configMgrServerPath, string userName, string password)
        {
            if (string.IsNullOrEmpty(configMgrServerPath))
            {
                throw new SmsConnectionException("No site server given");
            }
            string server = configMgrServerPath.TrimStart('\\');
            bool isLocal = server == "." || string.Equals(server, "localhost", StringComparison.OrdinalIgnoreCase)
                           || string.Equals(server, Environment.MachineName, StringComparison.OrdinalIgnoreCase);
            if (isLocal && !string.IsNullOrEmpty(userName))
            {
                throw new SmsQueryException("User credentials cannot be used for local connections", ManagementStatus.LocalCredentials, 0,
                    "User credentials cannot be used for local connections");
            }
            Site = SiteStore.Open(server);
            NamedValueDictionary["ServerName"] = Site.ServerName;
            NamedValueDictionary["ConnectedSiteCode"] = Site.SiteCode;
            NamedValueDictionary["Connection"] = "\\\\" + Site.ServerName + "\\root\\sms\\site_" + Site.SiteCode;
            Ddm.CreateInbox(Site.ServerName, Site.SiteCode);
            return true;
        }
    }

    /// <summary>
    /// Runs the WQL subset the code emits against the connected site.
    /// </summary>
    public class WqlQueryProcessor : QueryProcessorBase
    {
        private readonly ConnectionManagerBase connection;

        public WqlQueryProcessor(ConnectionManagerBase connection)
        {
            this.connection = connection;
        }

        public override IResultObject ExecuteQuery(string query)
        {
            WqlQuery parsed = Wql.Parse(query);
            SiteStore site = connection.RequireSite();
            List<SiteInstance> rows = site.Read(s =>
            {
                if (Ddm.ProcessInbox(s))
                {
                    s.Save();
                }
                return parsed.Run(s).Select(i => i.Clone()).ToList();
            });
            return new WqlQueryResultsObject(rows.Select(r => (IResultObject)new WqlResultObject(connection, r)).ToList());
        }
    }

    /// <summary>
    /// The results of a query: enumerating it yields the objects.
    /// </summary>
    public class WqlQueryResultsObject : WqlResultObjectBase
    {
        private readonly List<IResultObject> results;

        internal WqlQueryResultsObject(List<IResultObject> results)
        {
            this.results = results;
        }

        public override IEnumerator GetEnumerator()
        {
            return results.GetEnumerator();
        }
    }

    /// <summary>
    /// Members that do not apply to a kind of result object fail with NotSupportedException.
    /// </summary>
    public abstract class WqlResultObjectBase : IResultObject
    {
        public virtual IResultObject this[string propertyName] { get { throw new NotSupportedException(); } }
        public virtual IResultObject Properties { get { return this; } }
        public virtual string StringValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual int IntegerValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual bool BooleanValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual DateTime DateTimeValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual object ObjectValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual object[] ObjectArrayValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual string[] StringArrayValue { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public virtual bool IsArray { get { return false; } }
        public virtual PropertyDataType DataType { get { return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeUnknown, "Unknown"); } }
        public virtual Dictionary<string, string> PropertyList { get { throw new NotSupportedException(); } }
        public virtual IEnumerable<string> PropertyNames { get { return new string[0]; } }
        public virtual bool AutoCommit { get; set; }
        public virtual bool AutoRefresh { get; set; }
        public virtual string ObjectClass { get { return null; } }
        public virtual string DisplayString { get { return ObjectClass; } }
        public virtual string DisplayDescription { get { return ObjectClass; } }
        public virtual void Get() { throw new NotSupportedException(); }
        public virtual void Put() { throw new NotSupportedException(); }
        public virtual void Delete() { throw new NotSupportedException(); }
        public virtual List<IResultObject> GetArrayItems(string propertyName) { throw new NotSupportedException(); }
        public virtual void SetArrayItems(string propertyName, List<IResultObject> items) { throw new NotSupportedException(); }
        public virtual IResultObject GetSingleItem(string propertyName) { throw new NotSupportedException(); }
        public virtual void SetSingleItem(string propertyName, IResultObject item) { throw new NotSupportedException(); }
        public virtual IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters) { throw new NotSupportedException(); }

        public virtual IEnumerator GetEnumerator()
        {
            yield return this;
        }

        /// <summary>Releases nothing: the object stays usable.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// One object of the site (stored, new, embedded, or the out parameters of a method). Property names are case-insensitive.
    /// </summary>
    public class WqlResultObject : WqlResultObjectBase
    {
        private readonly ConnectionManagerBase connection;

        internal WqlResultObject(ConnectionManagerBase connection, SiteInstance instance)
        {
            this.connection = connection;
            Instance = instance;
        }

        internal SiteInstance Instance { get; private set; }

        internal ConnectionManagerBase Connection
        {
            get { return connection; }
        }

        /// <summary>True for objects embedded in another one (they are stored with their owner).</summary>
        internal bool IsEmbedded { get; set; }

        public override IResultObject this[string propertyName]
        {
            get { return new WqlResultProperty(this, propertyName); }
        }

        public override string ObjectClass
        {
            get { return Instance.ClassName; }
        }

        public override string DisplayString
        {
            get
            {
                SiteClass siteClass = connection.Site == null ? null : connection.Site.Read(s => s.FindClass(Instance.ClassName));
                if (siteClass == null || !siteClass.Keys.Any())
                {
                    return Instance.ClassName;
                }
                return Instance.ClassName + "." + string.Join(",", siteClass.Keys.Select(k => k + "=\"" + Instance.GetString(k) + "\""));
            }
        }

        public override string DisplayDescription
        {
            get { return Instance.GetString("Description") ?? Instance.GetString("Name") ?? Instance.ClassName; }
        }

        public override IEnumerable<string> PropertyNames
        {
            get { return AllProperties().Select(p => p.Name).ToList(); }
        }

        public override Dictionary<string, string> PropertyList
        {
            get
            {
                Dictionary<string, string> list = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (SiteProperty property in AllProperties())
                {
                    list[property.Name] = SiteValues.ToStringValue(Instance[property.Name]);
                }
                return list;
            }
        }

        /// <summary>The object's properties and, for classes a MOF declares, the declared ones not set yet.</summary>
        private IEnumerable<SiteProperty> AllProperties()
        {
            List<SiteProperty> result = Instance.Properties.Values.ToList();
            SiteClass siteClass = DeclaredClass();
            if (siteClass != null)
            {
                result.AddRange(siteClass.Schema.Values.Where(p => !Instance.Properties.ContainsKey(p.Name)));
            }
            return result;
        }

        internal SiteClass DeclaredClass()
        {
            return connection.Site == null ? null : connection.Site.Read(s => s.FindClass(Instance.ClassName));
        }

        public override void Get()
        {
            if (Instance.Id == null || IsEmbedded)
            {
                return;
            }
            SiteInstance stored = connection.RequireSite().Read(s =>
            {
                SiteInstance found = s.FindById(Instance.Id);
                return found == null ? null : found.Clone();
            });
            if (stored == null)
            {
                throw new SmsQueryException("Not found", ManagementStatus.NotFound, 0, "The object was deleted: " + DisplayString);
            }
            Instance = stored;
        }

        public override void Put()
        {
            if (IsEmbedded || Instance.ClassName == "__PARAMETERS")
            {
                return;
            }
            SiteInstance written = Instance;
            connection.RequireSite().Write(s =>
            {
                s.Put(written);
                return true;
            });
        }

        public override void Delete()
        {
            bool deleted = connection.RequireSite().Write(s => s.Delete(Instance));
            if (!deleted)
            {
                throw new SmsQueryException("Not found", ManagementStatus.NotFound, 0, "No object " + DisplayString);
            }
        }

        public override List<IResultObject> GetArrayItems(string propertyName)
        {
            List<object> values = Instance[propertyName] as List<object>;
            if (values == null)
            {
                return new List<IResultObject>();
            }
            return values.OfType<SiteInstance>().Select(v => (IResultObject)new WqlResultObject(connection, v) { IsEmbedded = true }).ToList();
        }

        public override void SetArrayItems(string propertyName, List<IResultObject> items)
        {
            List<object> values = (items ?? new List<IResultObject>()).Select(i => (object)ToEmbedded(i)).ToList();
            Instance.Set(propertyName, values, SiteValueType.Object, true);
            Instance.Properties[propertyName].Value = values;
            Committed();
        }

        public override IResultObject GetSingleItem(string propertyName)
        {
            SiteInstance value = Instance[propertyName] as SiteInstance;
            return value == null ? null : new WqlResultObject(connection, value) { IsEmbedded = true };
        }

        public override void SetSingleItem(string propertyName, IResultObject item)
        {
            Instance.Set(propertyName, item == null ? null : ToEmbedded(item), SiteValueType.Object);
            Committed();
        }

        public override IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters)
        {
            return SiteMethods.Execute(connection, Instance.ClassName, methodName, this, methodParameters);
        }

        /// <summary>Puts a stored object after a change when AutoCommit is on.</summary>
        internal void Committed()
        {
            if (AutoCommit && Instance.Id != null && !IsEmbedded)
            {
                Put();
            }
        }

        internal static SiteInstance ToEmbedded(IResultObject item)
        {
            WqlResultObject resultObject = item as WqlResultObject;
            if (resultObject == null)
            {
                throw new ArgumentException("Not an object of this site");
            }
            return resultObject.Instance;
        }
    }

    /// <summary>
    /// A property of a site object, read and written through the typed accessors.
    /// </summary>
    public class WqlResultProperty : WqlResultObjectBase
    {
        private readonly WqlResultObject owner;
        private readonly string name;

        internal WqlResultProperty(WqlResultObject owner, string name)
        {
            this.owner = owner;
            this.name = name;
        }

        private SiteProperty Property
        {
            get
            {
                SiteProperty property;
                if (owner.Instance.Properties.TryGetValue(name, out property))
                {
                    return property;
                }
                SiteClass siteClass = owner.DeclaredClass();
                return siteClass != null && siteClass.Schema.TryGetValue(name, out property) ? property : null;
            }
        }

        private object RawValue
        {
            get { return owner.Instance[name]; }
        }

        /// <summary>Stores a value, converting it to the type the property already has or its class declares.</summary>
        private void Store(object value, SiteValueType type, bool isArray)
        {
            SiteProperty property = Property;
            if (property != null)
            {
                type = property.Type;
                isArray = property.IsArray;
                if (isArray && value is List<object>)
                {
                    value = ((List<object>)value).Select(v => SiteValues.ConvertTo(v, property.Type)).ToList();
                }
                else if (!isArray)
                {
                    value = SiteValues.ConvertTo(value, property.Type);
                }
            }
            SiteProperty stored;
            if (!owner.Instance.Properties.TryGetValue(name, out stored))
            {
                stored = new SiteProperty { Name = property != null ? property.Name : name, Type = type, IsArray = isArray };
                owner.Instance.Properties[stored.Name] = stored;
            }
            stored.Value = value;
            owner.Committed();
        }

        private List<object> ArrayValue
        {
            get
            {
                object value = RawValue;
                if (value == null)
                {
                    return new List<object>();
                }
                return value as List<object> ?? new List<object> { value };
            }
        }

        public override string StringValue
        {
            get { return SiteValues.ToStringValue(RawValue); }
            set { Store(value, SiteValueType.String, false); }
        }

        public override int IntegerValue
        {
            get { return (int)SiteValues.ToLong(RawValue); }
            set { Store((long)value, SiteValueType.Integer, false); }
        }

        public override bool BooleanValue
        {
            get { return SiteValues.ToBool(RawValue); }
            set { Store(value, SiteValueType.Boolean, false); }
        }

        public override DateTime DateTimeValue
        {
            get
            {
                object value = RawValue;
                return value == null ? DateTime.MinValue : (DateTime)SiteValues.ConvertTo(value, SiteValueType.DateTime);
            }
            set { Store(value, SiteValueType.DateTime, false); }
        }

        public override object ObjectValue
        {
            get { return Wrap(RawValue); }
            set
            {
                if (value is IResultObject)
                {
                    Store(WqlResultObject.ToEmbedded((IResultObject)value), SiteValueType.Object, false);
                }
                else
                {
                    Store(value, SiteValues.TypeOf(value), false);
                }
            }
        }

        public override object[] ObjectArrayValue
        {
            get { return ArrayValue.Select(Wrap).ToArray(); }
            set
            {
                List<object> values = (value ?? new object[0]).Select(v => v is IResultObject ? WqlResultObject.ToEmbedded((IResultObject)v) : v).ToList();
                Store(values, values.Count > 0 ? SiteValues.TypeOf(values[0]) : SiteValueType.Object, true);
            }
        }

        public override string[] StringArrayValue
        {
            get { return ArrayValue.Select(SiteValues.ToStringValue).ToArray(); }
            set { Store((value ?? new string[0]).Cast<object>().ToList(), SiteValueType.String, true); }
        }

        public override bool IsArray
        {
            get
            {
                SiteProperty property = Property;
                return property != null && property.IsArray;
            }
        }

        public override PropertyDataType DataType
        {
            get
            {
                SiteProperty property = Property;
                switch (property == null ? SiteValueType.String : property.Type)
                {
                    case SiteValueType.Integer:
                        return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeInteger, "Integer");
                    case SiteValueType.Long:
                        return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeLong, "Long");
                    case SiteValueType.Boolean:
                        return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeBoolean, "Boolean");
                    case SiteValueType.DateTime:
                        return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeDateTime, "DateTime");
                    case SiteValueType.Object:
                        return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeObject, "Object");
                    default:
                        return new PropertyDataType(ManagementClassPropertyDescription.TypeOfData.TypeString, "String");
                }
            }
        }

        public override string ObjectClass
        {
            get { return owner.ObjectClass; }
        }

        private object Wrap(object value)
        {
            if (value is SiteInstance)
            {
                return new WqlResultObject(owner.Connection, (SiteInstance)value) { IsEmbedded = true };
            }
            if (value is List<object>)
            {
                return ((List<object>)value).Select(Wrap).ToArray();
            }
            return value;
        }
    }
}
