// Stand-in for peimg.exe (Windows PE image tool) of the Windows Automated Installation Kit 1.0: edits an image mounted by the
// imagex stand-in. Commands: /install=package dir, /prep /f dir (exit code 2 when the image was already prepared),
// /scratchspace=n dir, /inf=inf dir. The folder may be the image root or its Windows folder.
using System;
using System.IO;
using WindowsPrograms;

namespace PeImg
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            Console.WriteLine("Windows PE image tool (stand-in)");
            try
            {
                string image = Shared.LocalPath(args[args.Length - 1]).TrimEnd(Path.DirectorySeparatorChar);
                if (String.Compare(Path.GetFileName(image), "Windows", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    image = Path.GetDirectoryName(image);
                }
                if (!Directory.Exists(image))
                {
                    Console.Error.WriteLine("The image folder was not found: " + image);
                    return 3;
                }
                if (Shared.Switch(args, "install") != null)
                {
                    Shared.AddPackage(image, Shared.Switch(args, "install"));
                    Console.WriteLine("Installed package " + Shared.Switch(args, "install"));
                }
                else if (Shared.HasSwitch(args, "prep"))
                {
                    // The /f switch is never checked, so nothing is asked before preparing, while
                    // peimg.exe prompts for confirmation unless /f is given.
                    string marker = Path.Combine(Shared.FindPath(image, @"Windows\servicing"), "prep.done");
                    if (File.Exists(marker))
                    {
                        Console.WriteLine("The image has already been prepared.");
                        return 2;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(marker));
                    File.WriteAllText(marker, "prepared\r\n");
                    Console.WriteLine("The image was prepared.");
                }
                else if (Shared.Switch(args, "scratchspace") != null)
                {
                    // Any integer is accepted here, while peimg.exe only takes 32, 64, 128, 256 or
                    // 512.
                    int size = Int32.Parse(Shared.Switch(args, "scratchspace"));
                    Shared.SetHiveValue(Shared.SystemHive(image), @"ControlSet001\Services\FBWF", "WinPECacheThreshold", "dword:" + size.ToString("x8"));
                    Console.WriteLine("Scratch space set to " + size + " MB");
                }
                else if (Shared.Switch(args, "inf") != null)
                {
                    string inf = Shared.LocalPath(Shared.Switch(args, "inf"));
                    Console.WriteLine("Installed driver " + inf + " into " + Shared.AddDriver(image, inf));
                }
                else
                {
                    Console.Error.WriteLine("Unknown command line.");
                    return 87;
                }
                Console.WriteLine("PEIMG completed the operation successfully.");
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
