// Stand-in for the SMS provider methods and classes the integration kit (SccmObjectInstaller and IntegrationKitUtilities)
// uses beyond the core ones of SiteMethods.cs: text-mode (OEM) driver import, removing driver content from a driver
// package, refreshing a package's source, exporting the default boot image, the boot image driver references
// (SMS_BootImagePackage_DriverRef) and task sequences (SMS_TaskSequence.LoadFromXml, SMS_TaskSequencePackage.SetSequence
// and GetSequence). A task sequence is held as embedded objects (steps, groups, conditions) and stored in its package's
// Sequence property as the <sequence> XML the console exports.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.Win32;

[assembly: SiteClass("SMS_BootImage", null)]
[assembly: SiteClass("SMS_TaskSequence", null)]
[assembly: SiteClass("SMS_TaskSequence_Group", null)]
[assembly: SiteClass("SMS_TaskSequence_Condition", null)]
[assembly: SiteClass("SMS_TaskSequence_ConditionOperator", null)]
[assembly: SiteClass("SMS_TaskSequence_VariableConditionExpression", null)]
[assembly: SiteClass("SMS_TaskSequence_WMIConditionExpression", null)]
[assembly: SiteClass("SMS_TaskSequence_RunCommandLineAction", null)]

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    internal static partial class SiteMethods
    {
        #region Integration kit: drivers and packages

        /// <summary>Pseudo method run after an object of a class is deleted (the deleted object is call.InsertedObject).</summary>
        public const string Deleted = "__Deleted";

        /// <summary>Runs the Deleted handler of the object's class, if any: the provider removes what referred to it.</summary>
        public static void RunDeletedHook(SiteStore site, SiteInstance deleted)
        {
            Discover();
            MethodInfo handler;
            if (handlers.TryGetValue(deleted.ClassName + "." + Deleted, out handler))
            {
                handler.Invoke(null, new object[] { new SiteMethodCall { Site = site, ClassName = deleted.ClassName, MethodName = Deleted, InsertedObject = deleted } });
            }
        }

        /// <summary>A deleted package leaves its console folders and loses its driver contents.</summary>
        [SiteMethod("SMS_Package", Deleted)]
        [SiteMethod("SMS_DriverPackage", Deleted)]
        [SiteMethod("SMS_BootImagePackage", Deleted)]
        [SiteMethod("SMS_ImagePackage", Deleted)]
        [SiteMethod("SMS_OperatingSystemInstallPackage", Deleted)]
        [SiteMethod("SMS_TaskSequencePackage", Deleted)]
        private static SiteInstance PackageDeleted(SiteMethodCall call)
        {
            string packageId = call.InsertedObject.GetString("PackageID");
            DeleteWhere(call.Site, "SMS_ObjectContainerItem", i => string.Equals(i.GetString("InstanceKey"), packageId, StringComparison.OrdinalIgnoreCase));
            DeleteWhere(call.Site, "SMS_PackageToContent", i => string.Equals(i.GetString("PackageID"), packageId, StringComparison.OrdinalIgnoreCase));
            return null;
        }

        /// <summary>A deleted driver leaves its console folders, and its content leaves the driver packages.</summary>
        [SiteMethod("SMS_Driver", Deleted)]
        private static SiteInstance DriverDeleted(SiteMethodCall call)
        {
            SiteInstance driver = call.InsertedObject;
            string uniqueId = driver.GetString("CI_UniqueID");
            DeleteWhere(call.Site, "SMS_ObjectContainerItem", i => string.Equals(i.GetString("InstanceKey"), uniqueId, StringComparison.OrdinalIgnoreCase));
            List<object> contentIds = call.Site.Stored("SMS_CIToContent").Where(c => Wql.ValuesEqual(c["CI_ID"], driver["CI_ID"])).Select(c => c["ContentID"]).ToList();
            DeleteWhere(call.Site, "SMS_CIToContent", c => Wql.ValuesEqual(c["CI_ID"], driver["CI_ID"]));
            DeleteWhere(call.Site, "SMS_PackageToContent", c => contentIds.Any(id => Wql.ValuesEqual(c["ContentID"], id)));
            return null;
        }

        /// <summary>A deleted folder takes its subfolders with it; the objects it held go back to the root.</summary>
        [SiteMethod("SMS_ObjectContainerNode", Deleted)]
        private static SiteInstance FolderDeleted(SiteMethodCall call)
        {
            object folderId = call.InsertedObject["ContainerNodeID"];
            DeleteWhere(call.Site, "SMS_ObjectContainerItem", i => Wql.ValuesEqual(i["ContainerNodeID"], folderId));
            DeleteWhere(call.Site, "SMS_ObjectContainerNode", f => Wql.ValuesEqual(f["ParentContainerNodeID"], folderId));
            return null;
        }

        private static void DeleteWhere(SiteStore site, string className, Func<SiteInstance, bool> condition)
        {
            foreach (SiteInstance instance in site.Stored(className).Where(condition).ToList())
            {
                site.Delete(instance);
            }
        }

        /// <summary>
        /// SMS_Driver.CreateFromOEM: reads a text-mode driver file (txtsetup.oem) and returns one unsaved SMS_Driver per
        /// driver of its [SCSI] section in "Drivers". Extended status 2 when the file cannot be read, 13 when it lists no
        /// driver, 183 when a driver is already imported.
        /// </summary>
        [SiteMethod("SMS_Driver", "CreateFromOEM")]
        private static SiteInstance CreateFromOem(SiteMethodCall call)
        {
            string oemFile = call.String("OEMFile");
            string text;
            Dictionary<string, List<KeyValuePair<string, string>>> oem = ReadDriverFile(call, oemFile, "SCSI", scsi => scsi.Count > 0, out text);
            List<object> drivers = new List<object>();
            foreach (KeyValuePair<string, string> entry in oem["SCSI"])
            {
                SiteInstance driver = NewDriver(call, oemFile, entry.Key + "\n" + text, entry.Value.Trim().Trim('"'));
                driver.Set("DriverClass", "SCSIAdapter", SiteValueType.String);
                drivers.Add(driver);
            }
            SiteInstance result = call.Out();
            result.Set("Drivers", drivers, SiteValueType.Object, true);
            return result;
        }

        /// <summary>SMS_DriverPackage.RemoveDriverContent: unlinks the contents from the package (SMS_PackageToContent).</summary>
        [SiteMethod("SMS_DriverPackage", "RemoveDriverContent")]
        private static SiteInstance RemoveDriverContent(SiteMethodCall call)
        {
            SiteInstance package = call.StoredTarget();
            foreach (object contentId in call.List("ContentIDs"))
            {
                foreach (SiteInstance link in call.Site.Stored("SMS_PackageToContent")
                    .Where(c => Wql.ValuesEqual(c["ContentID"], contentId) && Wql.ValuesEqual(c["PackageID"], package["PackageID"])).ToList())
                {
                    call.Site.Delete(link);
                }
            }
            package.Set("SourceDate", DateTime.UtcNow, SiteValueType.DateTime);
            return call.Out();
        }

        /// <summary>RefreshPkgSource: the distribution points get a new version of the package's source.</summary>
        [SiteMethod("SMS_Package", "RefreshPkgSource")]
        [SiteMethod("SMS_DriverPackage", "RefreshPkgSource")]
        [SiteMethod("SMS_BootImagePackage", "RefreshPkgSource")]
        [SiteMethod("SMS_ImagePackage", "RefreshPkgSource")]
        private static SiteInstance RefreshPkgSource(SiteMethodCall call)
        {
            // This stub only bumps SourceVersion and LastRefreshTime and copies no content. The
            // real RefreshPkgSource also has the site update the package on its distribution
            // points.
            SiteInstance package = call.StoredTarget();
            package.Set("SourceVersion", SiteValues.ToLong(package["SourceVersion"]) + 1, SiteValueType.Integer);
            package.Set("LastRefreshTime", DateTime.UtcNow, SiteValueType.DateTime);
            return call.Out();
        }

        /// <summary>
        /// SMS_BootImage.ExportDefaultBootImage: copies the Windows PE image of the WAIK installed on the site server
        /// (ComponentStudio\&lt;version&gt;\ServicingPath, Tools\PETools\&lt;architecture&gt;\winpe.wim) to ExportImagePath
        /// (into it, as winpe.wim, when it is a folder).
        /// </summary>
        [SiteMethod("SMS_BootImage", "ExportDefaultBootImage")]
        private static SiteInstance ExportDefaultBootImage(SiteMethodCall call)
        {
            string architecture = call.String("Architecture");
            architecture = string.Equals(architecture, "x64", StringComparison.OrdinalIgnoreCase) ? "amd64" : (architecture ?? "x86");
            string servicingPath = null;
            using (RegistryKey studio = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ComponentStudio"))
            {
                foreach (string version in studio == null ? new string[0] : studio.GetSubKeyNames())
                {
                    using (RegistryKey key = studio.OpenSubKey(version))
                    {
                        servicingPath = key.GetValue("ServicingPath") as string ?? servicingPath;
                    }
                }
            }
            if (string.IsNullOrEmpty(servicingPath))
            {
                throw call.Fail("The Windows Automated Installation Kit is not installed on the site server", 2);
            }
            string waik = servicingPath.Replace('\\', '/').TrimEnd('/');
            string source = Path.Combine(waik.Substring(0, waik.LastIndexOf('/')), "PETools/" + architecture + "/winpe.wim");
            string target = call.String("ExportImagePath").Replace('\\', '/');
            if (Directory.Exists(target))
            {
                target = Path.Combine(target, "winpe.wim");
            }
            if (!File.Exists(source))
            {
                throw call.Fail("No default boot image for " + architecture, 2);
            }
            File.Copy(source, target, true);
            return call.Out();
        }

        /// <summary>The drivers each boot image package references (from its ReferencedDrivers).</summary>
        [SiteVirtualClass("SMS_BootImagePackage_DriverRef")]
        private static IEnumerable<SiteInstance> BootImageDriverReferences(SiteStore site)
        {
            foreach (SiteInstance image in site.Stored("SMS_BootImagePackage"))
            {
                foreach (SiteInstance reference in (image["ReferencedDrivers"] as List<object> ?? new List<object>()).OfType<SiteInstance>())
                {
                    SiteInstance row = new SiteInstance("SMS_BootImagePackage_DriverRef");
                    row.Set("CI_ID", SiteValues.ToLong(reference["ID"]), SiteValueType.Integer);
                    row.Set("PkgID", image.GetString("PackageID"), SiteValueType.String);
                    yield return row;
                }
            }
        }

        #endregion

        #region Integration kit: task sequences

        /// <summary>SMS_TaskSequence.LoadFromXml: the task sequence (an embedded object) the &lt;sequence&gt; XML describes.</summary>
        [SiteMethod("SMS_TaskSequence", "LoadFromXml")]
        private static SiteInstance LoadFromXml(SiteMethodCall call)
        {
            XmlDocument xml = new XmlDocument();
            try
            {
                xml.LoadXml(call.String("Xml"));
            }
            catch (XmlException ex)
            {
                throw call.Fail("The task sequence XML is not valid: " + ex.Message, 13);
            }
            if (xml.DocumentElement == null || xml.DocumentElement.Name != "sequence")
            {
                throw call.Fail("The XML is not a task sequence", 13);
            }
            SiteInstance result = call.Out();
            result.Set("ReturnValue", SequenceFromXml(xml.DocumentElement), SiteValueType.Object);
            return result;
        }

        /// <summary>
        /// SMS_TaskSequencePackage.SetSequence: stores the task sequence in the package (its Sequence XML), saving a new
        /// package; returns the package's path in SavedTaskSequencePackagePath.
        /// </summary>
        [SiteMethod("SMS_TaskSequencePackage", "SetSequence")]
        private static SiteInstance SetSequence(SiteMethodCall call)
        {
            SiteInstance sequence = call.Object("TaskSequence");
            SiteInstance package = call.Object("TaskSequencePackage");
            if (sequence == null || package == null)
            {
                throw call.Fail("TaskSequence and TaskSequencePackage are required", 87);
            }
            package = package.Clone();
            package.ClassName = "SMS_TaskSequencePackage";
            package.Set("Sequence", SequenceToXml(sequence).OuterXml, SiteValueType.String);
            package.Set("PackageType", 4L, SiteValueType.Integer);
            call.Site.Put(package);
            SiteInstance result = call.Out();
            result.Set("SavedTaskSequencePackagePath", "SMS_TaskSequencePackage.PackageID='" + package.GetString("PackageID") + "'", SiteValueType.String);
            return result;
        }

        /// <summary>SMS_TaskSequencePackage.GetSequence: the task sequence stored in the package, in "TaskSequence".</summary>
        [SiteMethod("SMS_TaskSequencePackage", "GetSequence")]
        private static SiteInstance GetSequence(SiteMethodCall call)
        {
            SiteInstance package = call.Object("TaskSequencePackage");
            SiteInstance stored = package == null ? null : (package.Id != null ? call.Site.FindById(package.Id) : call.Site.FindByKey(package));
            string text = stored == null ? null : stored.GetString("Sequence");
            if (string.IsNullOrEmpty(text))
            {
                throw call.Fail("The package holds no task sequence", 2);
            }
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(text);
            SiteInstance result = call.Out();
            result.Set("TaskSequence", SequenceFromXml(xml.DocumentElement), SiteValueType.Object);
            return result;
        }

        private static readonly string[] StepAttributes = { "Name", "Description", "ContinueOnError", "Enabled", "Steps", "Condition" };

        private static SiteInstance SequenceFromXml(XmlElement sequenceElement)
        {
            SiteInstance sequence = new SiteInstance("SMS_TaskSequence");
            sequence.Set("Steps", StepsFromXml(sequenceElement), SiteValueType.Object, true);
            return sequence;
        }

        private static List<object> StepsFromXml(XmlElement parent)
        {
            List<object> steps = new List<object>();
            foreach (XmlElement element in parent.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "group" || e.Name == "step"))
            {
                SiteInstance step = new SiteInstance(element.Name == "group" ? "SMS_TaskSequence_Group" : element.GetAttribute("type"));
                step.Set("Name", element.GetAttribute("name"), SiteValueType.String);
                step.Set("Description", element.GetAttribute("description"), SiteValueType.String);
                step.Set("ContinueOnError", element.GetAttribute("continueOnError") == "true", SiteValueType.Boolean);
                step.Set("Enabled", element.GetAttribute("disable") != "true", SiteValueType.Boolean);
                XmlElement condition = element["condition"];
                if (condition != null)
                {
                    SiteInstance conditionObject = new SiteInstance("SMS_TaskSequence_Condition");
                    conditionObject.Set("Operands", ExpressionsFromXml(condition), SiteValueType.Object, true);
                    step.Set("Condition", conditionObject, SiteValueType.Object);
                }
                if (element.Name == "group")
                {
                    step.Set("Steps", StepsFromXml(element), SiteValueType.Object, true);
                }
                else if (element["defaultVarList"] != null)
                {
                    foreach (XmlElement variable in element["defaultVarList"].ChildNodes.OfType<XmlElement>())
                    {
                        step.Set(variable.GetAttribute("property"), variable.InnerText, SiteValueType.String);
                    }
                }
                steps.Add(step);
            }
            return steps;
        }

        private static List<object> ExpressionsFromXml(XmlElement parent)
        {
            List<object> operands = new List<object>();
            foreach (XmlElement element in parent.ChildNodes.OfType<XmlElement>())
            {
                SiteInstance operand;
                if (element.Name == "operator")
                {
                    operand = new SiteInstance("SMS_TaskSequence_ConditionOperator");
                    operand.Set("OperatorType", element.GetAttribute("type"), SiteValueType.String);
                    operand.Set("Operands", ExpressionsFromXml(element), SiteValueType.Object, true);
                }
                else
                {
                    operand = new SiteInstance(element.GetAttribute("type"));
                    foreach (XmlElement variable in element.ChildNodes.OfType<XmlElement>())
                    {
                        operand.Set(variable.GetAttribute("name"), variable.InnerText, SiteValueType.String);
                    }
                }
                operands.Add(operand);
            }
            return operands;
        }

        private static XmlDocument SequenceToXml(SiteInstance sequence)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement("sequence");
            root.SetAttribute("version", "3.00");
            xml.AppendChild(root);
            StepsToXml(root, sequence["Steps"] as List<object>);
            return xml;
        }

        private static void StepsToXml(XmlElement parent, List<object> steps)
        {
            foreach (SiteInstance step in (steps ?? new List<object>()).OfType<SiteInstance>())
            {
                bool isGroup = step.ClassName == "SMS_TaskSequence_Group";
                XmlElement element = parent.OwnerDocument.CreateElement(isGroup ? "group" : "step");
                if (!isGroup)
                {
                    element.SetAttribute("type", step.ClassName);
                }
                element.SetAttribute("name", step.GetString("Name") ?? string.Empty);
                element.SetAttribute("description", step.GetString("Description") ?? string.Empty);
                if (SiteValues.ToBool(step["ContinueOnError"]))
                {
                    element.SetAttribute("continueOnError", "true");
                }
                if (step["Enabled"] != null && !SiteValues.ToBool(step["Enabled"]))
                {
                    element.SetAttribute("disable", "true");
                }
                parent.AppendChild(element);
                SiteInstance condition = step["Condition"] as SiteInstance;
                if (condition != null)
                {
                    ExpressionsToXml(element.AppendChild(parent.OwnerDocument.CreateElement("condition")) as XmlElement, condition["Operands"] as List<object>);
                }
                if (isGroup)
                {
                    StepsToXml(element, step["Steps"] as List<object>);
                    continue;
                }
                XmlElement variables = parent.OwnerDocument.CreateElement("defaultVarList");
                foreach (SiteProperty property in step.Properties.Values.Where(p => !p.IsArray && !StepAttributes.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
                {
                    XmlElement variable = parent.OwnerDocument.CreateElement("variable");
                    variable.SetAttribute("name", property.Name);
                    variable.SetAttribute("property", property.Name);
                    variable.InnerText = SiteValues.ToStringValue(property.Value) ?? string.Empty;
                    variables.AppendChild(variable);
                }
                element.AppendChild(variables);
            }
        }

        private static void ExpressionsToXml(XmlElement parent, List<object> operands)
        {
            foreach (SiteInstance operand in (operands ?? new List<object>()).OfType<SiteInstance>())
            {
                XmlElement element;
                if (operand.ClassName == "SMS_TaskSequence_ConditionOperator")
                {
                    element = parent.OwnerDocument.CreateElement("operator");
                    element.SetAttribute("type", operand.GetString("OperatorType") ?? "and");
                    ExpressionsToXml(element, operand["Operands"] as List<object>);
                }
                else
                {
                    element = parent.OwnerDocument.CreateElement("expression");
                    element.SetAttribute("type", operand.ClassName);
                    foreach (SiteProperty property in operand.Properties.Values.Where(p => !p.IsArray))
                    {
                        XmlElement variable = parent.OwnerDocument.CreateElement("variable");
                        variable.SetAttribute("name", property.Name);
                        variable.InnerText = SiteValues.ToStringValue(property.Value) ?? string.Empty;
                        element.AppendChild(variable);
                    }
                }
                parent.AppendChild(element);
            }
        }

        #endregion
    }
}
