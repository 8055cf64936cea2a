// Stand-in for the methods the SMS provider runs on classes and objects, and for its computed classes.
//
// HOW TO ADD A METHOD (from any file of this project, without editing this one):
//   write a static method taking a SiteMethodCall and returning the out parameters (SiteInstance) and mark it
//       [SiteMethod("SMS_Class", "MethodName")]
//       private static SiteInstance MyMethod(SiteMethodCall call)
//       {
//           string path = call.String("DriverPath");             // in parameters (names case-insensitive)
//           SiteInstance target = call.StoredTarget();            // the object an instance method runs on
//           call.Site.Add(new SiteInstance("SMS_Other"));        // the store (already locked and refreshed; saved afterwards)
//           SiteInstance result = call.Out();                     // "__PARAMETERS" with ReturnValue = 0
//           result.Set("Driver", someEmbeddedObject, SiteValueType.Object);
//           return result;                                        // or throw call.Fail("text", extendedStatus)
//       }
//   [SiteMethod("SMS_Class", SiteMethods.Inserted)] runs after a new object of the class is first stored (Put); the stored
//   object is call.InsertedObject (changes to it are kept and handed back to the caller's object).
//   [SiteVirtualClass("SMS_Class")] on a static IEnumerable<SiteInstance> M(SiteStore site) makes a computed class.
// HOW TO ADD A CLASS: [assembly: SiteClass("SMS_Class", "KeyProperty", Generate = SiteKeyKind.Counter)] (see SiteStore.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>Marks a handler of a class or instance method of the stand-in site.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal sealed class SiteMethodAttribute : Attribute
    {
        public SiteMethodAttribute(string className, string methodName)
        {
            ClassName = className;
            MethodName = methodName;
        }

        public string ClassName { get; private set; }

        public string MethodName { get; private set; }
    }

    /// <summary>Marks the provider of a computed class: static IEnumerable&lt;SiteInstance&gt; M(SiteStore site).</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal sealed class SiteVirtualClassAttribute : Attribute
    {
        public SiteVirtualClassAttribute(string className)
        {
            ClassName = className;
        }

        public string ClassName { get; private set; }
    }

    /// <summary>One method call: its connection, the locked site, the target object and the in parameters.</summary>
    internal sealed class SiteMethodCall
    {
        public ConnectionManagerBase Connection;
        public SiteStore Site;
        public string ClassName;
        public string MethodName;

        /// <summary>The object an instance method runs on (null for class methods).</summary>
        public WqlResultObject Target;

        /// <summary>The object just stored (Inserted handlers only).</summary>
        public SiteInstance InsertedObject;

        public Dictionary<string, object> In = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public object Get(string name)
        {
            object value;
            return In.TryGetValue(name, out value) ? value : null;
        }

        public string String(string name)
        {
            return SiteValues.ToStringValue(Get(name));
        }

        public bool Bool(string name)
        {
            return SiteValues.ToBool(Get(name));
        }

        /// <summary>An array parameter as a list of values.</summary>
        public List<object> List(string name)
        {
            object value = Get(name);
            System.Collections.IEnumerable values = value as System.Collections.IEnumerable;
            if (value == null)
            {
                return new List<object>();
            }
            if (value is string || values == null)
            {
                return new List<object> { value };
            }
            return values.Cast<object>().ToList();
        }

        /// <summary>An object parameter (an IResultObject the caller made).</summary>
        public SiteInstance Object(string name)
        {
            IResultObject value = Get(name) as IResultObject;
            return value == null ? null : WqlResultObject.ToEmbedded(value);
        }

        /// <summary>The stored object the instance method runs on.</summary>
        public SiteInstance StoredTarget()
        {
            SiteInstance stored = Target == null ? null : (Target.Instance.Id != null ? Site.FindById(Target.Instance.Id) : Site.FindByKey(Target.Instance));
            if (stored == null)
            {
                throw Fail("The object is not stored in the site", 0);
            }
            return stored;
        }

        /// <summary>New out parameters with ReturnValue 0.</summary>
        public SiteInstance Out()
        {
            SiteInstance result = new SiteInstance("__PARAMETERS");
            result.Set("ReturnValue", 0L, SiteValueType.Integer);
            return result;
        }

        /// <summary>The error the provider reports for a failed method, with its extended status.</summary>
        public SmsQueryException Fail(string message, long extendedStatus, string details = null)
        {
            return new SmsQueryException(message, ManagementStatus.Failed, extendedStatus,
                details ?? (ClassName + "." + MethodName + ": " + message));
        }
    }

    /// <summary>
    /// Dispatch of class and instance methods ("Class.Method" → handler) and of computed classes, found by their attributes.
    /// </summary>
    internal static partial class SiteMethods
    {
        /// <summary>Pseudo method run after a new object of a class is first stored.</summary>
        public const string Inserted = "__Inserted";

        private static Dictionary<string, MethodInfo> handlers;
        private static Dictionary<string, MethodInfo> virtualClasses;

        private static void Discover()
        {
            if (handlers != null)
            {
                return;
            }
            Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, MethodInfo> computed = new Dictionary<string, MethodInfo>(StringComparer.OrdinalIgnoreCase);
            foreach (Type type in typeof(SiteMethods).Assembly.GetTypes())
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    foreach (SiteMethodAttribute attribute in method.GetCustomAttributes(typeof(SiteMethodAttribute), false))
                    {
                        methods[attribute.ClassName + "." + attribute.MethodName] = method;
                    }
                    foreach (SiteVirtualClassAttribute attribute in method.GetCustomAttributes(typeof(SiteVirtualClassAttribute), false))
                    {
                        computed[attribute.ClassName] = method;
                    }
                }
            }
            virtualClasses = computed;
            handlers = methods;
        }

        /// <summary>Runs a method; the site is locked, refreshed before and saved after it.</summary>
        public static IResultObject Execute(ConnectionManagerBase connection, string className, string methodName, WqlResultObject target, Dictionary<string, object> inParams)
        {
            Discover();
            MethodInfo handler;
            if (!handlers.TryGetValue(className + "." + methodName, out handler))
            {
                throw new SmsQueryException("Invalid method", ManagementStatus.InvalidMethod, 0, "The site has no method " + className + "." + methodName);
            }
            SiteMethodCall call = new SiteMethodCall
            {
                Connection = connection,
                ClassName = className,
                MethodName = methodName,
                Target = target
            };
            foreach (KeyValuePair<string, object> parameter in inParams ?? new Dictionary<string, object>())
            {
                call.In[parameter.Key] = parameter.Value;
            }
            SiteInstance result = connection.RequireSite().Write(site =>
            {
                site.RequireClass(className);
                call.Site = site;
                try
                {
                    return (SiteInstance)handler.Invoke(null, new object[] { call });
                }
                catch (TargetInvocationException ex)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            });
            return result == null ? null : new WqlResultObject(connection, result) { IsEmbedded = true };
        }

        public static bool IsVirtualClass(string className)
        {
            Discover();
            return virtualClasses.ContainsKey(className);
        }

        /// <summary>The objects of a computed class, or null when the class is stored.</summary>
        public static IEnumerable<SiteInstance> ComputeVirtualClass(SiteStore site, string className)
        {
            Discover();
            MethodInfo provider;
            return virtualClasses.TryGetValue(className, out provider) ? ((IEnumerable<SiteInstance>)provider.Invoke(null, new object[] { site })).ToList() : null;
        }

        /// <summary>Runs the Inserted handler of the object's class, if any.</summary>
        public static void RunInsertedHook(SiteStore site, SiteInstance stored, SiteInstance written)
        {
            Discover();
            MethodInfo handler;
            if (handlers.TryGetValue(stored.ClassName + "." + Inserted, out handler))
            {
                SiteMethodCall call = new SiteMethodCall { Site = site, ClassName = stored.ClassName, MethodName = Inserted, InsertedObject = stored };
                handler.Invoke(null, new object[] { call });
                foreach (SiteProperty property in stored.Properties.Values)
                {
                    written.Properties[property.Name] = property.Clone();
                }
            }
        }

        #region Resources and discovery

        /// <summary>SMS_Site.ImportMachineEntry: adds a computer (SMS_R_System) and returns its ResourceId.</summary>
        [SiteMethod("SMS_Site", "ImportMachineEntry")]
        private static SiteInstance ImportMachineEntry(SiteMethodCall call)
        {
            string netbiosName = call.String("NetbiosName");
            string smbiosGuid = call.String("SMBIOSGUID");
            string macAddress = call.String("MACAddress");
            if (string.IsNullOrEmpty(netbiosName) || (string.IsNullOrEmpty(smbiosGuid) && string.IsNullOrEmpty(macAddress)))
            {
                throw call.Fail("NetbiosName and a MACAddress or SMBIOSGUID are required", 87);
            }
            SiteInstance existing = call.Site.Stored("SMS_R_System").FirstOrDefault(s => string.Equals(s.GetString("NetbiosName"), netbiosName, StringComparison.OrdinalIgnoreCase));
            if (existing != null && call.Bool("OverwriteExistingRecord"))
            {
                call.Site.Delete(existing);
                existing = null;
            }
            if (existing == null)
            {
                SiteInstance system = new SiteInstance("SMS_R_System");
                system.Set("Name", netbiosName, SiteValueType.String);
                system.Set("NetbiosName", netbiosName, SiteValueType.String);
                system.Set("SMBIOSGUID", smbiosGuid, SiteValueType.String);
                system.Set("MACAddresses", string.IsNullOrEmpty(macAddress) ? new List<object>() : new List<object> { macAddress }, SiteValueType.String, true);
                system.Set("ResourceType", 5L, SiteValueType.Integer);
                system.Set("Client", 0L, SiteValueType.Integer);
                system.Set("SMSUniqueIdentifier", "GUID:" + Guid.NewGuid().ToString().ToUpperInvariant(), SiteValueType.String);
                existing = call.Site.Add(system);
            }
            SiteInstance result = call.Out();
            result.Set("ResourceId", existing["ResourceId"], SiteValueType.Integer);
            return result;
        }

        #endregion

        #region Collections

        /// <summary>SMS_CollectionRuleQuery.ValidateQuery: ReturnValue true when the WQL can be evaluated.</summary>
        [SiteMethod("SMS_CollectionRuleQuery", "ValidateQuery")]
        private static SiteInstance ValidateQuery(SiteMethodCall call)
        {
            bool valid;
            try
            {
                WqlQuery query = Wql.Parse(call.String("WQLQuery"));
                valid = query.Classes.All(c => call.Site.FindClass(c) != null);
            }
            catch (SmsQueryException)
            {
                valid = false;
            }
            SiteInstance result = call.Out();
            result.Set("ReturnValue", valid, SiteValueType.Boolean);
            return result;
        }

        /// <summary>SMS_Collection.AddMembershipRule: appends the rule to the collection's CollectionRules.</summary>
        [SiteMethod("SMS_Collection", "AddMembershipRule")]
        private static SiteInstance AddMembershipRule(SiteMethodCall call)
        {
            SiteInstance collection = call.StoredTarget();
            SiteInstance rule = call.Object("collectionRule");
            if (rule == null)
            {
                throw call.Fail("collectionRule is required", 87);
            }
            rule = rule.Clone();
            if (string.Equals(rule.ClassName, "SMS_CollectionRuleQuery", StringComparison.OrdinalIgnoreCase))
            {
                Wql.Parse(rule.GetString("QueryExpression"));
                rule.Set("QueryID", call.Site.NextCounter("QueryID", 1), SiteValueType.Integer);
            }
            List<object> rules = collection["CollectionRules"] as List<object> ?? new List<object>();
            rules.Add(rule);
            collection.Set("CollectionRules", rules, SiteValueType.Object, true);
            collection.Properties["CollectionRules"].Value = rules;
            SiteInstance result = call.Out();
            result.Set("QueryID", rule["QueryID"] ?? 0L, SiteValueType.Integer);
            return result;
        }

        /// <summary>SMS_Collection.RequestRefresh: membership is evaluated whenever it is read, so there is nothing to wait for.</summary>
        [SiteMethod("SMS_Collection", "RequestRefresh")]
        private static SiteInstance RequestRefresh(SiteMethodCall call)
        {
            SiteInstance collection = call.StoredTarget();
            // LastRefreshTime changes at once and nothing else happens here; the real
            // SMS_Collection.RequestRefresh only queues an asynchronous membership evaluation, so
            // there both the membership and the refresh time change later.
            collection.Set("LastRefreshTime", DateTime.UtcNow, SiteValueType.DateTime);
            return call.Out();
        }

        /// <summary>SMS_FullCollectionMembership: members of every collection, from its rules and its limiting collection.</summary>
        [SiteVirtualClass("SMS_FullCollectionMembership")]
        private static IEnumerable<SiteInstance> FullCollectionMembership(SiteStore site)
        {
            // Rows are built afresh from the stored rules and systems on every read, so a rule
            // added by AddMembershipRule shows up at once without RequestRefresh; the real class
            // holds the result of the provider's last collection evaluation and lags behind rule
            // changes.
            List<string> collectionIds = new List<string> { AllSystemsCollectionId };
            collectionIds.AddRange(site.Stored("SMS_Collection").Select(c => c.GetString("CollectionID")));
            foreach (string collectionId in collectionIds.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                foreach (KeyValuePair<SiteInstance, bool> member in CollectionMembers(site, collectionId, 0))
                {
                    SiteInstance row = new SiteInstance("SMS_FullCollectionMembership");
                    row.Set("CollectionID", collectionId, SiteValueType.String);
                    row.Set("ResourceID", member.Key["ResourceId"], SiteValueType.Integer);
                    row.Set("Name", member.Key.GetString("Name"), SiteValueType.String);
                    row.Set("ResourceType", member.Key["ResourceType"] ?? 5L, SiteValueType.Integer);
                    row.Set("IsDirect", member.Value, SiteValueType.Boolean);
                    row.Set("SiteCode", site.SiteCode, SiteValueType.String);
                    yield return row;
                }
            }
        }

        private const string AllSystemsCollectionId = "SMS00001";

        /// <summary>Resources of a collection (resource → added by a direct rule).</summary>
        private static Dictionary<SiteInstance, bool> CollectionMembers(SiteStore site, string collectionId, int depth)
        {
            Dictionary<SiteInstance, bool> members = new Dictionary<SiteInstance, bool>();
            List<SiteInstance> systems = site.Stored("SMS_R_System").ToList();
            if (string.Equals(collectionId, AllSystemsCollectionId, StringComparison.OrdinalIgnoreCase))
            {
                systems.ForEach(s => members[s] = false);
                return members;
            }
            SiteInstance collection = site.Stored("SMS_Collection").FirstOrDefault(c => string.Equals(c.GetString("CollectionID"), collectionId, StringComparison.OrdinalIgnoreCase));
            if (collection == null || depth > 10)
            {
                return members;
            }
            foreach (SiteInstance rule in (collection["CollectionRules"] as List<object> ?? new List<object>()).OfType<SiteInstance>())
            {
                if (string.Equals(rule.ClassName, "SMS_CollectionRuleDirect", StringComparison.OrdinalIgnoreCase))
                {
                    SiteInstance system = systems.FirstOrDefault(s => Wql.ValuesEqual(s["ResourceId"], rule["ResourceID"]));
                    if (system != null)
                    {
                        members[system] = true;
                    }
                }
                else
                {
                    foreach (SiteInstance row in Wql.Parse(rule.GetString("QueryExpression")).Run(site))
                    {
                        SiteInstance system = systems.FirstOrDefault(s => Wql.ValuesEqual(s["ResourceId"], row["ResourceId"]));
                        if (system != null && !members.ContainsKey(system))
                        {
                            members[system] = false;
                        }
                    }
                }
            }
            string limit = collection.GetString("LimitToCollectionID");
            if (!string.IsNullOrEmpty(limit))
            {
                Dictionary<SiteInstance, bool> limiting = CollectionMembers(site, limit, depth + 1);
                foreach (SiteInstance system in members.Keys.ToList())
                {
                    if (!limiting.ContainsKey(system))
                    {
                        members.Remove(system);
                    }
                }
            }
            return members;
        }

        #endregion

        #region Drivers and boot images

        /// <summary>
        /// SMS_Driver.CreateFromINF: reads the INF file and returns an unsaved SMS_Driver in "Driver". Extended status 2 when
        /// the file cannot be read, 13 when it is not a driver INF, 183 (with "ObjectInfo = &lt;CI_UniqueID&gt;;") when it is
        /// already imported.
        /// </summary>
        [SiteMethod("SMS_Driver", "CreateFromINF")]
        private static SiteInstance CreateFromInf(SiteMethodCall call)
        {
            string infFile = call.String("INFFile");
            string text;
            Dictionary<string, List<KeyValuePair<string, string>>> inf = ReadDriverFile(call, infFile, "Version",
                version => version.Any(e => string.Equals(e.Key, "Signature", StringComparison.OrdinalIgnoreCase)), out text);
            SiteInstance driver = NewDriver(call, infFile, text, InfDeviceDescription(inf) ?? Path.GetFileNameWithoutExtension(infFile));

            string driverVersion = InfValue(inf, "Version", "DriverVer");
            driver.Set("DriverClass", InfValue(inf, "Version", "Class"), SiteValueType.String);
            driver.Set("DriverProvider", InfValue(inf, "Version", "Provider"), SiteValueType.String);
            driver.Set("DriverVersion", driverVersion == null ? null : driverVersion.Split(',').Last().Trim(), SiteValueType.String);
            driver.Set("DriverDate", driverVersion == null ? null : driverVersion.Split(',')[0].Trim(), SiteValueType.String);
            SiteInstance result = call.Out();
            result.Set("Driver", driver, SiteValueType.Object);
            return result;
        }

        /// <summary>A stored driver gets its content (SMS_CIToContent).</summary>
        [SiteMethod("SMS_Driver", Inserted)]
        private static SiteInstance DriverInserted(SiteMethodCall call)
        {
            SiteInstance driver = call.InsertedObject;
            SiteInstance content = new SiteInstance("SMS_CIToContent");
            content.Set("CI_ID", driver["CI_ID"], SiteValueType.Integer);
            content.Set("ContentID", call.Site.NextCounter("ContentID", 1), SiteValueType.Integer);
            content.Set("ContentUniqueID", driver.GetString("CI_UniqueID"), SiteValueType.String);
            content.Set("ContentSourcePath", driver.GetString("ContentSourcePath"), SiteValueType.String);
            call.Site.Add(content);
            return driver;
        }

        /// <summary>SMS_DriverPackage.AddDriverContent: links the contents to the package (SMS_PackageToContent).</summary>
        [SiteMethod("SMS_DriverPackage", "AddDriverContent")]
        private static SiteInstance AddDriverContent(SiteMethodCall call)
        {
            SiteInstance package = call.StoredTarget();
            List<object> contentIds = call.List("ContentIDs");
            foreach (object contentId in contentIds)
            {
                if (!call.Site.Stored("SMS_CIToContent").Any(c => Wql.ValuesEqual(c["ContentID"], contentId)))
                {
                    throw call.Fail("No content " + contentId, 2);
                }
                if (!call.Site.Stored("SMS_PackageToContent").Any(c => Wql.ValuesEqual(c["ContentID"], contentId) && Wql.ValuesEqual(c["PackageID"], package["PackageID"])))
                {
                    SiteInstance link = new SiteInstance("SMS_PackageToContent");
                    link.Set("PackageID", package.GetString("PackageID"), SiteValueType.String);
                    link.Set("ContentID", SiteValues.ToLong(contentId), SiteValueType.Integer);
                    link.Set("ContentSubFolder", package.GetString("PackageID") + "_" + contentId, SiteValueType.String);
                    call.Site.Add(link);
                }
            }
            package.Set("SourceDate", DateTime.UtcNow, SiteValueType.DateTime);
            return call.Out();
        }

        /// <summary>SMS_BootImagePackage.UpdateImage: the image takes its referenced drivers; its source version goes up.</summary>
        [SiteMethod("SMS_BootImagePackage", "UpdateImage")]
        private static SiteInstance UpdateImage(SiteMethodCall call)
        {
            SiteInstance image = call.StoredTarget();
            List<object> injected = new List<object>();
            foreach (SiteInstance reference in (image["ReferencedDrivers"] as List<object> ?? new List<object>()).OfType<SiteInstance>())
            {
                if (!call.Site.Stored("SMS_Driver").Any(d => Wql.ValuesEqual(d["CI_ID"], reference["ID"])))
                {
                    throw call.Fail("Referenced driver " + reference.GetString("ID") + " does not exist", 2);
                }
                injected.Add(reference["ID"]);
            }
            // Only the referenced driver IDs are recorded and no boot image file is touched,
            // whereas the real UpdateImage rebuilds the package's WIM with the referenced drivers
            // injected.
            image.Set("ImageDriverIDs", injected, SiteValueType.Integer, true);
            image.Properties["ImageDriverIDs"].Value = injected;
            image.Set("SourceVersion", SiteValues.ToLong(image["SourceVersion"]) + 1, SiteValueType.Integer);
            image.Set("LastRefreshTime", DateTime.UtcNow, SiteValueType.DateTime);
            return call.Out();
        }

        /// <summary>A stored category is found by its name (LocalizedCategoryInstanceName, from its localized names).</summary>
        [SiteMethod("SMS_CategoryInstance", Inserted)]
        private static SiteInstance CategoryInserted(SiteMethodCall call)
        {
            SiteInstance category = call.InsertedObject;
            SiteInstance localized = (category["LocalizedInformation"] as List<object> ?? new List<object>()).OfType<SiteInstance>().FirstOrDefault();
            if (localized != null && category["LocalizedCategoryInstanceName"] == null)
            {
                category.Set("LocalizedCategoryInstanceName", localized.GetString("CategoryInstanceName"), SiteValueType.String);
            }
            return category;
        }

        /// <summary>
        /// Reads a driver file (INF or txtsetup.oem) of the call's DriverPath: its text and its sections. Extended status 2
        /// when the file cannot be read, 13 when it lacks the section a driver of its kind has, or that section is not valid.
        /// </summary>
        private static Dictionary<string, List<KeyValuePair<string, string>>> ReadDriverFile(SiteMethodCall call, string fileName, string section,
            Func<List<KeyValuePair<string, string>>, bool> isValid, out string text)
        {
            string driverPath = call.String("DriverPath");
            string fullPath = LocalPath(driverPath, fileName);
            if (fullPath == null)
            {
                throw call.Fail("Cannot access " + Path.Combine(driverPath ?? string.Empty, fileName ?? string.Empty), 2);
            }
            text = File.ReadAllText(fullPath);
            Dictionary<string, List<KeyValuePair<string, string>>> sections = ReadInf(text);
            List<KeyValuePair<string, string>> entries;
            if (!sections.TryGetValue(section, out entries) || !isValid(entries))
            {
                throw call.Fail("The driver is invalid", 13);
            }
            return sections;
        }

        /// <summary>
        /// A new, unsaved SMS_Driver of a driver file of the call's DriverPath, disabled and without categories; its CI_UniqueID
        /// comes from the driver's text. Extended status 183 (with "ObjectInfo = &lt;CI_UniqueID&gt;;") when that driver is
        /// already imported.
        /// </summary>
        private static SiteInstance NewDriver(SiteMethodCall call, string fileName, string driverText, string displayName)
        {
            string uniqueId;
            using (SHA1 sha = SHA1.Create())
            {
                uniqueId = new Guid(sha.ComputeHash(Encoding.UTF8.GetBytes(driverText)).Take(16).ToArray()).ToString();
            }
            if (call.Site.Stored("SMS_Driver").Any(d => string.Equals(d.GetString("CI_UniqueID"), uniqueId, StringComparison.OrdinalIgnoreCase)))
            {
                throw call.Fail("The driver has already been imported", 183,
                    "instance of SMS_ExtendedStatus\n{\n\tDescription = \"Driver already exists\";\n\tErrorCode = 183;\n\tObjectInfo = " + uniqueId + ";\n};");
            }
            SiteInstance driver = new SiteInstance("SMS_Driver");
            driver.Set("CI_UniqueID", uniqueId, SiteValueType.String);
            driver.Set("DriverINFFile", fileName, SiteValueType.String);
            driver.Set("ContentSourcePath", call.String("DriverPath"), SiteValueType.String);
            driver.Set("LocalizedDisplayName", displayName, SiteValueType.String);
            driver.Set("IsEnabled", false, SiteValueType.Boolean);
            driver.Set("CategoryInstance_UniqueIDs", new List<object>(), SiteValueType.String, true);
            driver.Set("LocalizedInformation", new List<object>(), SiteValueType.Object, true);
            driver.Set("SDMPackageXML", SdmPackageXml(uniqueId, displayName), SiteValueType.String);
            return driver;
        }

        /// <summary>The local file of a driver path and file name (backslashes and UNC paths as this machine maps them).</summary>
        internal static string LocalPath(string directory, string fileName)
        {
            if (string.IsNullOrEmpty(directory) || string.IsNullOrEmpty(fileName))
            {
                return null;
            }
            foreach (string candidate in new[] { Path.Combine(directory, fileName), Path.Combine(directory.Replace('\\', '/'), fileName.Replace('\\', '/')) })
            {
                if (File.Exists(candidate))
                {
                    return candidate;
                }
            }
            return null;
        }

        /// <summary>Sections of an INF file: name → entries (key, value), comments removed.</summary>
        internal static Dictionary<string, List<KeyValuePair<string, string>>> ReadInf(string text)
        {
            Dictionary<string, List<KeyValuePair<string, string>>> sections = new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<string, string>> current = null;
            foreach (string rawLine in text.Split('\n'))
            {
                string line = rawLine.Trim();
                int comment = line.IndexOf(';');
                if (comment >= 0 && line.IndexOf('"') < 0)
                {
                    line = line.Substring(0, comment).Trim();
                }
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!sections.TryGetValue(name, out current))
                    {
                        current = new List<KeyValuePair<string, string>>();
                        sections[name] = current;
                    }
                    continue;
                }
                if (current != null)
                {
                    int equals = line.IndexOf('=');
                    current.Add(equals < 0 ? new KeyValuePair<string, string>(line, string.Empty)
                                           : new KeyValuePair<string, string>(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim()));
                }
            }
            return sections;
        }

        /// <summary>An INF value with its %string% tokens replaced from [Strings] and quotes removed.</summary>
        internal static string InfValue(Dictionary<string, List<KeyValuePair<string, string>>> inf, string section, string key)
        {
            List<KeyValuePair<string, string>> entries;
            if (!inf.TryGetValue(section, out entries))
            {
                return null;
            }
            KeyValuePair<string, string> entry = entries.FirstOrDefault(e => string.Equals(e.Key, key, StringComparison.OrdinalIgnoreCase));
            return entry.Key == null ? null : ExpandInfStrings(inf, entry.Value);
        }

        private static string ExpandInfStrings(Dictionary<string, List<KeyValuePair<string, string>>> inf, string value)
        {
            List<KeyValuePair<string, string>> strings;
            inf.TryGetValue("Strings", out strings);
            value = System.Text.RegularExpressions.Regex.Replace(value, "%([^%]+)%", m =>
            {
                KeyValuePair<string, string> s = (strings ?? new List<KeyValuePair<string, string>>()).FirstOrDefault(e => string.Equals(e.Key, m.Groups[1].Value, StringComparison.OrdinalIgnoreCase));
                return s.Key == null ? m.Value : s.Value;
            });
            return value.Replace("\"", string.Empty).Trim();
        }

        /// <summary>Description of the first device the INF's [Manufacturer] models list.</summary>
        private static string InfDeviceDescription(Dictionary<string, List<KeyValuePair<string, string>>> inf)
        {
            List<KeyValuePair<string, string>> manufacturers;
            if (!inf.TryGetValue("Manufacturer", out manufacturers))
            {
                return null;
            }
            foreach (KeyValuePair<string, string> manufacturer in manufacturers)
            {
                string[] parts = manufacturer.Value.Split(',').Select(p => p.Trim()).ToArray();
                IEnumerable<string> modelSections = new[] { parts[0] }.Concat(parts.Skip(1).Select(p => parts[0] + "." + p));
                foreach (string modelSection in modelSections)
                {
                    List<KeyValuePair<string, string>> models;
                    if (inf.TryGetValue(modelSection, out models) && models.Count > 0)
                    {
                        return ExpandInfStrings(inf, models[0].Key);
                    }
                }
            }
            return null;
        }

        private static string SdmPackageXml(string uniqueId, string displayName)
        {
            XmlDocument doc = new XmlDocument();
            const string ns = "http://schemas.microsoft.com/SystemsCenterConfigurationManager/2009/07/10/DesiredConfiguration";
            XmlElement root = doc.CreateElement("DesiredConfigurationDigest", ns);
            doc.AppendChild(root);
            XmlElement driver = doc.CreateElement("Driver", ns);
            driver.SetAttribute("LogicalName", "Driver_" + uniqueId);
            root.AppendChild(driver);
            XmlElement annotation = doc.CreateElement("Annotation", ns);
            driver.AppendChild(annotation);
            XmlElement name = doc.CreateElement("DisplayName", ns);
            name.SetAttribute("Text", displayName);
            annotation.AppendChild(name);
            return doc.OuterXml;
        }

        #endregion
    }
}
