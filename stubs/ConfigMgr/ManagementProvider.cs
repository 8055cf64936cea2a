// Stand-in for the Configuration Manager managed provider SDK (Microsoft.ConfigurationManagement.ManagementProvider):
// the result-object interface, the connection manager base, the query processor base, the named-values dictionary and
// the exceptions the code catches. The objects live in the plain site of SiteStore.cs, not in WMI.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>
    /// An object of the site, a property of such an object (through the indexer), or the results of a query.
    /// Enumerating a single object yields the object itself.
    /// </summary>
    public interface IResultObject : IEnumerable, IDisposable
    {
        /// <summary>The property of the given name (names are case-insensitive).</summary>
        IResultObject this[string propertyName] { get; }
        /// <summary>The object itself, as a property container.</summary>
        IResultObject Properties { get; }
        string StringValue { get; set; }
        int IntegerValue { get; set; }
        bool BooleanValue { get; set; }
        DateTime DateTimeValue { get; set; }
        object ObjectValue { get; set; }
        object[] ObjectArrayValue { get; set; }
        string[] StringArrayValue { get; set; }
        bool IsArray { get; }
        PropertyDataType DataType { get; }
        Dictionary<string, string> PropertyList { get; }
        IEnumerable<string> PropertyNames { get; }
        bool AutoCommit { get; set; }
        bool AutoRefresh { get; set; }
        string ObjectClass { get; }
        string DisplayString { get; }
        string DisplayDescription { get; }
        void Get();
        void Put();
        void Delete();
        List<IResultObject> GetArrayItems(string propertyName);
        void SetArrayItems(string propertyName, List<IResultObject> items);
        IResultObject GetSingleItem(string propertyName);
        void SetSingleItem(string propertyName, IResultObject item);
        IResultObject ExecuteMethod(string methodName, Dictionary<string, object> methodParameters);
    }

    /// <summary>
    /// Type of a property as the provider describes it; converts to <see cref="ManagementClassPropertyDescription.TypeOfData"/>
    /// and prints its plain name ("String", "Integer", "Long", "Boolean", "DateTime", "Object").
    /// </summary>
    public struct PropertyDataType
    {
        private readonly ManagementClassPropertyDescription.TypeOfData type;
        private readonly string name;

        public PropertyDataType(ManagementClassPropertyDescription.TypeOfData type, string name)
        {
            this.type = type;
            this.name = name;
        }

        public static implicit operator ManagementClassPropertyDescription.TypeOfData(PropertyDataType value)
        {
            return value.type;
        }

        public override string ToString()
        {
            return name ?? "Unknown";
        }
    }

    /// <summary>
    /// Description of a class property.
    /// </summary>
    public class ManagementClassPropertyDescription
    {
        /// <summary>
        /// Property types; the console names (Type…) and the WMI names (e…) of the same type share a value.
        /// </summary>
        public enum TypeOfData
        {
            TypeUnknown = 0,
            TypeString = 1,
            TypeInteger = 2,
            TypeLong = 3,
            TypeInvariantInteger = 4,
            TypeInvariantLong = 5,
            TypeBoolean = 6,
            TypeDateTime = 7,
            TypeObject = 8,
            eString = TypeString,
            eInt32 = TypeInteger,
            eInt64 = TypeLong,
            eUInt32 = TypeInvariantInteger,
            eDuration = TypeInvariantLong,
            eBool = TypeBoolean,
            eDateTime = TypeDateTime,
            eObject = TypeObject
        }
    }

    /// <summary>
    /// Named values handed to a connection manager; after Connect it holds ServerName and ConnectedSiteCode.
    /// </summary>
    public class SmsNamedValuesDictionary : Dictionary<string, object>
    {
        public SmsNamedValuesDictionary()
            : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    /// <summary>
    /// Runs WQL queries against the connected site.
    /// </summary>
    public abstract class QueryProcessorBase
    {
        public abstract IResultObject ExecuteQuery(string query);
    }

    /// <summary>
    /// Error reported by the provider.
    /// </summary>
    public class SmsException : Exception
    {
        public SmsException(string message)
            : base(message)
        {
        }

        public SmsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>Extended error text of the provider.</summary>
        public virtual string Details { get; protected set; }
    }

    /// <summary>
    /// Error of a query, an object operation or a method, with the WMI status and the provider's extended status.
    /// </summary>
    public class SmsQueryException : SmsException
    {
        public SmsQueryException(string message, ManagementStatus errorCode, long extendStatusErrorCode, string details)
            : base(message)
        {
            ErrorCode = errorCode;
            ExtendStatusErrorCode = extendStatusErrorCode;
            Details = details ?? message;
        }

        public SmsQueryException(string message)
            : this(message, ManagementStatus.Failed, 0, message)
        {
        }

        public ManagementStatus ErrorCode { get; private set; }

        public long ExtendStatusErrorCode { get; private set; }
    }

    /// <summary>
    /// Error raised when there is no connection to the site.
    /// </summary>
    public class SmsConnectionException : SmsException
    {
        public SmsConnectionException(string message)
            : base(message)
        {
            Details = message;
        }
    }
}
