// Stand-in for dism.exe (Deployment Image Servicing and Management) of the Windows Automated Installation Kit 2.0: services
// an image mounted by the imagex stand-in. Commands: /image:dir /Add-Package /PackagePath:cab, /image:dir /Set-ScratchSpace:n,
// /image:dir /Add-Driver /driver:inf [/ForceUnsigned].
using System;
using System.IO;
using WindowsPrograms;

namespace Dism
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine("Deployment Image Servicing and Management tool (stand-in)");
            try
            {
                string image = Shared.LocalPath(Shared.Switch(args, "image"));
                if (String.IsNullOrEmpty(image) || !Directory.Exists(image))
                {
                    Console.Error.WriteLine("Error: 87 The /image option must name a mounted image folder.");
                    return 87;
                }
                if (Shared.HasSwitch(args, "Add-Package"))
                {
                    string cab = Shared.LocalPath(Shared.Switch(args, "PackagePath"));
                    if (!File.Exists(cab)) throw new FileNotFoundException("The package was not found: " + cab);
                    // Only writes a .mum marker named after the cab and never reads the cab,
                    // unlike DISM, which installs the package's contents.
                    Shared.AddPackage(image, Path.GetFileNameWithoutExtension(cab));
                    Console.WriteLine("Processing 1 of 1 - Adding package " + Path.GetFileNameWithoutExtension(cab));
                }
                else if (Shared.Switch(args, "Set-ScratchSpace") != null)
                {
                    // Any integer is accepted here, while DISM allows only 32, 64, 128, 256 or
                    // 512.
                    int size = Int32.Parse(Shared.Switch(args, "Set-ScratchSpace"));
                    Shared.SetHiveValue(Shared.SystemHive(image), @"ControlSet001\Services\FBWF", "WinPECacheThreshold", "dword:" + size.ToString("x8"));
                    Console.WriteLine("Setting scratch space to " + size + " MB");
                }
                else if (Shared.HasSwitch(args, "Add-Driver"))
                {
                    string inf = Shared.LocalPath(Shared.Switch(args, "driver"));
                    Console.WriteLine("Installing 1 of 1 - " + inf + ": The driver package was installed into " + Shared.AddDriver(image, inf));
                }
                else
                {
                    Console.Error.WriteLine("Error: 87 Unknown command line.");
                    return 87;
                }
                Console.WriteLine(Shared.Done);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                return 1;
            }
        }
    }
}
