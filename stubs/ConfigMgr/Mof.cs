// Stand-in for the WMI MOF compiler's work on a site: reads a MOF file (#pragma namespace, #pragma deleteclass,
// qualified class declarations with [key] properties, "instance of" blocks) and adds its classes and instances to the
// stand-in site named by the namespace (\\<server>\root\sms\site_<code>, "." = this machine). Used by stubs/MofComp.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Microsoft.ConfigurationManagement.ManagementProvider
{
    /// <summary>
    /// Compiles MOF files into the stand-in site.
    /// </summary>
    public static class MofCompiler
    {
        /// <summary>Compiles one MOF file; returns 0 on success and writes mofcomp's messages to <paramref name="output"/>.</summary>
        public static int Compile(string mofPath, TextWriter output)
        {
            output.WriteLine("MOF Compiler (configuration manager site stand-in)");
            output.WriteLine("Parsing MOF file: " + mofPath);
            try
            {
                string text = File.ReadAllText(mofPath);
                List<string> tokens = Tokenize(text);
                output.WriteLine("MOF file has been successfully parsed");
                output.WriteLine("Storing data in the repository...");
                Apply(tokens, output);
                output.WriteLine("Done!");
                return 0;
            }
            catch (Exception ex)
            {
                output.WriteLine("An error occurred while processing item in the MOF file " + mofPath + ": " + ex.Message);
                return 1;
            }
        }

        private static List<string> Tokenize(string text)
        {
            List<string> tokens = new List<string>();
            int i = 0;
            while (i < text.Length)
            {
                char c = text[i];
                if (char.IsWhiteSpace(c))
                {
                    i++;
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '/')
                {
                    while (i < text.Length && text[i] != '\n')
                    {
                        i++;
                    }
                }
                else if (c == '/' && i + 1 < text.Length && text[i + 1] == '*')
                {
                    int end = text.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    i = end < 0 ? text.Length : end + 2;
                }
                else if (c == '"')
                {
                    StringBuilder value = new StringBuilder("\"");
                    for (i++; i < text.Length && text[i] != '"'; i++)
                    {
                        if (text[i] == '\\' && i + 1 < text.Length)
                        {
                            // A backslash here only keeps the next character as written, so \n
                            // becomes the letter n in this stub, whereas the MOF compiler reads
                            // C-style escapes such as \n as a newline.
                            i++;
                        }
                        value.Append(text[i]);
                    }
                    if (i >= text.Length)
                    {
                        throw new FormatException("Unterminated string");
                    }
                    i++;
                    tokens.Add(value.ToString());
                }
                else if (char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '-')
                {
                    int start = i++;
                    while (i < text.Length && (char.IsLetterOrDigit(text[i]) || text[i] == '_' || text[i] == '.'))
                    {
                        i++;
                    }
                    tokens.Add(text.Substring(start, i - start));
                }
                else
                {
                    tokens.Add(c.ToString());
                    i++;
                }
            }
            return tokens;
        }

        private static void Apply(List<string> tokens, TextWriter output)
        {
            SiteStore site = null;
            int i = 0;
            Func<string, bool> at = t => i < tokens.Count && string.Equals(tokens[i], t, StringComparison.OrdinalIgnoreCase);
            Action<string> expect = t =>
            {
                if (!at(t))
                {
                    throw new FormatException("Expected " + t + " near " + (i < tokens.Count ? tokens[i] : "end of file"));
                }
                i++;
            };
            while (i < tokens.Count)
            {
                if (at("#pragma"))
                {
                    i++;
                    string pragma = tokens[i++];
                    expect("(");
                    List<string> arguments = new List<string>();
                    while (!at(")"))
                    {
                        if (!at(","))
                        {
                            arguments.Add(tokens[i]);
                        }
                        i++;
                    }
                    expect(")");
                    if (string.Equals(pragma, "namespace", StringComparison.OrdinalIgnoreCase))
                    {
                        site = OpenNamespace(arguments[0].TrimStart('"'));
                    }
                    else if (string.Equals(pragma, "deleteclass", StringComparison.OrdinalIgnoreCase))
                    {
                        SiteStore target = RequireSite(site);
                        string className = arguments[0].TrimStart('"');
                        bool noFail = arguments.Skip(1).Any(a => string.Equals(a, "NOFAIL", StringComparison.OrdinalIgnoreCase));
                        target.Write(s =>
                        {
                            if (s.FindClass(className) == null && !noFail)
                            {
                                throw new InvalidOperationException("Class " + className + " does not exist");
                            }
                            s.DeleteClass(className);
                            return true;
                        });
                    }
                    continue;
                }

                bool isKeyQualifier = false;
                if (at("["))
                {
                    // Qualifiers ahead of a class or instance are dropped in this stub, and only
                    // key is kept from property qualifiers, while mofcomp stores class qualifiers
                    // with the class.
                    SkipQualifiers(tokens, ref i, out isKeyQualifier);
                    continue;
                }
                if (at("class"))
                {
                    i++;
                    SiteClass siteClass = new SiteClass { Name = tokens[i++], Source = "mof" };
                    if (at(":"))
                    {
                        // The superclass name is skipped, so the class gets only the properties
                        // declared in its own body; mofcomp makes it derive from the named class
                        // and inherit that class's properties.
                        i += 2;
                    }
                    expect("{");
                    List<string> keys = new List<string>();
                    while (!at("}"))
                    {
                        bool isKey = false;
                        if (at("["))
                        {
                            SkipQualifiers(tokens, ref i, out isKey);
                        }
                        string type = tokens[i++];
                        if (at("ref"))
                        {
                            i++;
                        }
                        SiteProperty property = new SiteProperty { Name = tokens[i++], Type = MofType(type) };
                        if (at("["))
                        {
                            i++;
                            expect("]");
                            property.IsArray = true;
                        }
                        if (at("="))
                        {
                            // A property's default value is skipped here, whereas mofcomp stores
                            // it as the class default.
                            while (!at(";"))
                            {
                                i++;
                            }
                        }
                        expect(";");
                        siteClass.Schema[property.Name] = property;
                        if (isKey)
                        {
                            keys.Add(property.Name);
                        }
                    }
                    expect("}");
                    expect(";");
                    siteClass.Key = keys.Count > 0 ? string.Join(",", keys) : null;
                    RequireSite(site).Write(s =>
                    {
                        s.DefineClass(siteClass);
                        return true;
                    });
                    output.WriteLine("Class " + siteClass.Name + " stored");
                    continue;
                }
                if (at("instance"))
                {
                    i++;
                    expect("of");
                    SiteInstance instance = new SiteInstance(tokens[i++]);
                    expect("{");
                    while (!at("}"))
                    {
                        string name = tokens[i++];
                        expect("=");
                        if (at("{"))
                        {
                            i++;
                            List<object> values = new List<object>();
                            while (!at("}"))
                            {
                                if (!at(","))
                                {
                                    values.Add(MofValue(tokens[i]));
                                }
                                i++;
                            }
                            i++;
                            instance.Set(name, values, values.Count > 0 ? SiteValues.TypeOf(values[0]) : SiteValueType.String, true);
                        }
                        else
                        {
                            object value = MofValue(tokens[i++]);
                            instance.Set(name, value, SiteValues.TypeOf(value));
                        }
                        expect(";");
                    }
                    expect("}");
                    expect(";");
                    RequireSite(site).Write(s =>
                    {
                        SiteClass siteClass = s.RequireClass(instance.ClassName);
                        foreach (SiteProperty property in instance.Properties.Values)
                        {
                            SiteProperty declared;
                            if (siteClass.Schema.TryGetValue(property.Name, out declared))
                            {
                                property.Type = declared.Type;
                                property.Value = property.Value is List<object>
                                    ? ((List<object>)property.Value).Select(v => SiteValues.ConvertTo(v, declared.Type)).ToList()
                                    : SiteValues.ConvertTo(property.Value, declared.Type);
                            }
                        }
                        s.Put(instance);
                        return true;
                    });
                    continue;
                }
                throw new FormatException("Unexpected " + tokens[i]);
            }
        }

        private static SiteStore RequireSite(SiteStore site)
        {
            if (site == null)
            {
                throw new InvalidOperationException("The MOF names no site namespace (#pragma namespace(\"\\\\\\\\.\\\\root\\\\sms\\\\site_<code>\"))");
            }
            return site;
        }

        /// <summary>The site of a namespace \\server\root\sms\site_CODE.</summary>
        private static SiteStore OpenNamespace(string wmiNamespace)
        {
            Match match = Regex.Match(wmiNamespace, @"^(?:\\\\([^\\]+)\\)?root\\sms\\site_(\w+)$", RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                throw new InvalidOperationException("Invalid namespace " + wmiNamespace);
            }
            SiteStore site = SiteStore.Open(match.Groups[1].Success ? match.Groups[1].Value : ".");
            if (!string.Equals(site.SiteCode, match.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
            {
                throw new InvalidOperationException("Invalid namespace " + wmiNamespace + ": the site server " + site.ServerName + " serves site " + site.SiteCode);
            }
            return site;
        }

        private static void SkipQualifiers(List<string> tokens, ref int i, out bool isKey)
        {
            isKey = false;
            int depth = 0;
            do
            {
                if (tokens[i] == "[" || tokens[i] == "(")
                {
                    depth++;
                }
                else if (tokens[i] == "]" || tokens[i] == ")")
                {
                    depth--;
                }
                else if (depth == 1 && string.Equals(tokens[i], "key", StringComparison.OrdinalIgnoreCase))
                {
                    isKey = true;
                }
                i++;
            }
            while (depth > 0);
        }

        private static SiteValueType MofType(string type)
        {
            switch (type.ToLowerInvariant())
            {
                case "string":
                    return SiteValueType.String;
                case "boolean":
                    return SiteValueType.Boolean;
                case "datetime":
                    return SiteValueType.DateTime;
                case "uint64":
                case "sint64":
                    return SiteValueType.Long;
                case "uint8":
                case "sint8":
                case "uint16":
                case "sint16":
                case "uint32":
                case "sint32":
                    return SiteValueType.Integer;
                default:
                    return SiteValueType.Object;
            }
        }

        private static object MofValue(string token)
        {
            if (token.StartsWith("\""))
            {
                return token.Substring(1);
            }
            if (string.Equals(token, "TRUE", StringComparison.OrdinalIgnoreCase) || string.Equals(token, "FALSE", StringComparison.OrdinalIgnoreCase))
            {
                return string.Equals(token, "TRUE", StringComparison.OrdinalIgnoreCase);
            }
            if (string.Equals(token, "NULL", StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            // Any other literal must parse as a long, so real-number and hex literals throw here,
            // though MOF accepts both.
            return long.Parse(token, CultureInfo.InvariantCulture);
        }
    }
}
