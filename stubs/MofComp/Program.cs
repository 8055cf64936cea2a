// Stand-in for the WMI MOF compiler (mofcomp.exe): "mofcomp [switches] <file.mof>" adds the classes and instances of
// the MOF file to the stand-in Configuration Manager site its #pragma namespace names (see stubs/ConfigMgr/Mof.cs).
// Exit code 0 on success, 1 on any error, as mofcomp.
using System;
using System.IO;
using System.Linq;
using Microsoft.ConfigurationManagement.ManagementProvider;

namespace MofComp
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            string mofFile = args.LastOrDefault(a => !a.StartsWith("-") && !a.StartsWith("/") || File.Exists(a));
            if (string.IsNullOrEmpty(mofFile))
            {
                Console.WriteLine("Usage: mofcomp [switches] <MOF file>");
                return 1;
            }
            if (!File.Exists(mofFile))
            {
                Console.WriteLine("File '" + mofFile + "' not found!");
                return 1;
            }
            return MofCompiler.Compile(mofFile, Console.Out);
        }
    }
}
