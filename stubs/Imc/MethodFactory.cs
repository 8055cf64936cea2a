// Stand-in for the maker's IMC client SDK (namespace Calranex.Imc), written from its callers in this product:
// the XML API methods, their results and the firmware version.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Calranex.Imc
{
    /// <summary>
    /// The result of an XML API method: its error and the objects it returned.
    /// </summary>
    public abstract class UcsRBase
    {
        private readonly string _outputName;

        /// <param name="outputName">The response element that holds the returned objects (null for a method that returns none)</param>
        protected UcsRBase(string outputName)
        {
            ErrorDescr = string.Empty;
            _outputName = outputName;
            Output = new ConfigConfig(outputName);
        }

        /// <summary>0 when the method succeeded.</summary>
        public int ErrorCode { get; internal set; }

        public string ErrorDescr { get; internal set; }

        /// <summary>The returned objects.</summary>
        protected ConfigConfig Output { get; private set; }

        /// <summary>
        /// Every returned object of the given class, at any depth.
        /// </summary>
        public IEnumerable<T> GetChild<T>() where T : ManagedObject
        {
            return Output.Descendants().OfType<T>().ToList();
        }

        internal void Read(XmlElement response, int errorCode, string errorDescr)
        {
            ErrorCode = errorCode;
            ErrorDescr = errorDescr;
            if (response != null)
            {
                ReadOutputs(response);
            }
        }

        protected virtual void ReadOutputs(XmlElement response)
        {
            Output = ConfigConfig.FromResponse(response[_outputName], _outputName);
        }
    }

    /// <summary>configResolveClass: the objects of one class.</summary>
    public class ConfigResolveClass : UcsRBase
    {
        public ConfigResolveClass() : base("outConfigs")
        {
        }

        public ConfigConfig OutConfigs
        {
            get { return Output; }
        }
    }

    /// <summary>A method that returns one object: configResolveDn and configConfMo.</summary>
    public abstract class UcsROutConfig : UcsRBase
    {
        protected UcsROutConfig() : base("outConfig")
        {
        }

        public ConfigConfig OutConfig
        {
            get { return Output; }
        }
    }

    /// <summary>configResolveDn: the object of one dn.</summary>
    public class ConfigResolveDn : UcsROutConfig
    {
    }

    /// <summary>configConfMo: the object as configured.</summary>
    public class ConfigConfMo : UcsROutConfig
    {
    }

    /// <summary>aaaGetComputeAuthTokens: two one-time tokens for the KVM console.</summary>
    public class AaaGetComputeAuthTokens : UcsRBase
    {
        public AaaGetComputeAuthTokens() : base(null)
        {
            OutTokens = new string[0];
        }

        public string[] OutTokens { get; private set; }

        protected override void ReadOutputs(XmlElement response)
        {
            string tokens = response.GetAttribute("outTokens");
            OutTokens = string.IsNullOrEmpty(tokens) ? new string[0] : tokens.Split(',');
        }
    }

    /// <summary>
    /// Sends the XML API methods over a session. Errors are returned in the result, never thrown.
    /// </summary>
    public static class MethodFactory
    {
        public static ConfigResolveClass ConfigResolveClass(ImcHandle handle, string classId, string inHierarchical, Action<string> dumpXml = null)
        {
            XmlDocument request = handle.NewMethod("configResolveClass");
            request.DocumentElement.SetAttribute("classId", classId);
            request.DocumentElement.SetAttribute("inHierarchical", inHierarchical);
            return Invoke(new ConfigResolveClass(), handle, request, dumpXml);
        }

        public static ConfigResolveDn ConfigResolveDn(ImcHandle handle, string dn, string inHierarchical, Action<string> dumpXml = null)
        {
            XmlDocument request = handle.NewMethod("configResolveDn");
            request.DocumentElement.SetAttribute("dn", dn);
            request.DocumentElement.SetAttribute("inHierarchical", inHierarchical);
            return Invoke(new ConfigResolveDn(), handle, request, dumpXml);
        }

        public static ConfigConfMo ConfigConfMo(ImcHandle handle, string dn, ConfigConfig inConfig, string inHierarchical, Action<string> dumpXml = null)
        {
            XmlDocument request = handle.NewMethod("configConfMo");
            request.DocumentElement.SetAttribute("dn", dn);
            request.DocumentElement.SetAttribute("inHierarchical", inHierarchical);
            using (XmlWriter writer = request.DocumentElement.CreateNavigator().AppendChild())
            {
                inConfig.WriteXml(writer, WriteXmlOption.Dirty);
            }
            return Invoke(new ConfigConfMo(), handle, request, dumpXml);
        }

        public static AaaGetComputeAuthTokens AaaGetComputeAuthTokens(ImcHandle handle, Action<string> dumpXml = null)
        {
            return Invoke(new AaaGetComputeAuthTokens(), handle, handle.NewMethod("aaaGetComputeAuthTokens"), dumpXml);
        }

        private static T Invoke<T>(T result, ImcHandle handle, XmlDocument request, Action<string> dumpXml) where T : UcsRBase
        {
            int errorCode;
            string errorDescr;
            XmlElement response = handle.Send(request, dumpXml, out errorCode, out errorDescr);
            result.Read(response, errorCode, errorDescr);
            return result;
        }
    }

    /// <summary>
    /// A controller firmware version such as "2.0(3d)", ordered part by part (numbers as numbers, letters as text).
    /// </summary>
    public class UcsVersion : IComparable<UcsVersion>
    {
        private readonly List<string> _parts;

        public UcsVersion(string version)
        {
            Version = version ?? string.Empty;
            _parts = Regex.Matches(Version, "[0-9]+|[A-Za-z]+").Cast<Match>().Select(x => x.Value).ToList();
        }

        public string Version { get; private set; }

        public int CompareTo(UcsVersion other)
        {
            if (ReferenceEquals(other, null))
            {
                return 1;
            }
            for (int i = 0; i < Math.Max(_parts.Count, other._parts.Count); i++)
            {
                if (i >= _parts.Count)
                {
                    return -1;
                }
                if (i >= other._parts.Count)
                {
                    return 1;
                }
                long a, b;
                int result = long.TryParse(_parts[i], out a) && long.TryParse(other._parts[i], out b)
                    ? a.CompareTo(b)
                    : string.Compare(_parts[i], other._parts[i], StringComparison.OrdinalIgnoreCase);
                if (result != 0)
                {
                    return result;
                }
            }
            return 0;
        }

        public static bool operator >=(UcsVersion a, UcsVersion b) { return Compare(a, b) >= 0; }

        public static bool operator <=(UcsVersion a, UcsVersion b) { return Compare(a, b) <= 0; }

        public static bool operator >(UcsVersion a, UcsVersion b) { return Compare(a, b) > 0; }

        public static bool operator <(UcsVersion a, UcsVersion b) { return Compare(a, b) < 0; }

        public static bool operator ==(UcsVersion a, UcsVersion b) { return Compare(a, b) == 0; }

        public static bool operator !=(UcsVersion a, UcsVersion b) { return Compare(a, b) != 0; }

        public override bool Equals(object obj)
        {
            return Compare(this, obj as UcsVersion) == 0;
        }

        public override int GetHashCode()
        {
            return string.Join(".", _parts).ToLowerInvariant().GetHashCode();
        }

        public override string ToString()
        {
            return Version;
        }

        private static int Compare(UcsVersion a, UcsVersion b)
        {
            if (ReferenceEquals(a, null))
            {
                return ReferenceEquals(b, null) ? 0 : -1;
            }
            return a.CompareTo(b);
        }
    }

    /// <summary>
    /// Firmware versions the callers test against.
    /// </summary>
    public static class _VersionMeta
    {
        public static readonly UcsVersion Version153 = new UcsVersion("1.5(3)");

        public static readonly UcsVersion Version201a = new UcsVersion("2.0(1a)");

        public static readonly UcsVersion Version203d = new UcsVersion("2.0(3d)");
    }
}
