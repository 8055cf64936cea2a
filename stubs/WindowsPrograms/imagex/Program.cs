// Stand-in for imagex.exe of the Windows Automated Installation Kit: works on a stand-in WIM file, a zip archive that holds
// the image description (wim.xml, the <WIM> block imagex /info prints) and the files of each image under "<index>/".
// Commands: /info wim, /capture dir wim "name" [/arch:x86|amd64|ia64] [/version:6.1.7600], /mountrw wim index dir,
// /unmount [/commit] dir, /export src index dest "name" [/boot]. SYSTEMROOT is the name of the image's Windows folder as
// captured (file names are case-sensitive here).
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using WindowsPrograms;

namespace ImageX
{
    internal static class Program
    {
        private const string InfoEntry = "wim.xml";
        private const string MountMarker = "$imagex.mount";

        private static int Main(string[] args)
        {
            Console.WriteLine("ImageX Tool for Windows (stand-in)");
            try
            {
                string command = args.Length > 0 ? args[0].ToLowerInvariant() : string.Empty;
                switch (command)
                {
                    case "/info": return Info(Shared.LocalPath(args[1]));
                    case "/capture": return Capture(Shared.LocalPath(args[1]), Shared.LocalPath(args[2]), args[3], args);
                    // /mount is read-write here, like /mountrw, while ImageX's /mount mounts the
                    // image read-only.
                    case "/mountrw":
                    case "/mount": return Mount(Shared.LocalPath(args[1]), Int32.Parse(args[2]), Shared.LocalPath(args[3]));
                    case "/unmount": return Unmount(Shared.LocalPath(args[args.Length - 1]), Shared.HasSwitch(args, "commit"));
                    case "/export": return Export(Shared.LocalPath(args[1]), Int32.Parse(args[2]), Shared.LocalPath(args[3]), args[4]);
                }
                Console.Error.WriteLine("Unknown or missing command: " + command);
                return 87;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Error: " + e.Message);
                return 1;
            }
        }

        private static XmlDocument ReadInfo(ZipArchive wim)
        {
            var info = new XmlDocument();
            ZipArchiveEntry entry = wim.GetEntry(InfoEntry);
            if (entry == null)
            {
                info.LoadXml("<WIM><TOTALBYTES>0</TOTALBYTES></WIM>");
                return info;
            }
            using (Stream stream = entry.Open())
            {
                info.Load(stream);
            }
            return info;
        }

        private static void WriteInfo(ZipArchive wim, XmlDocument info)
        {
            ZipArchiveEntry old = wim.GetEntry(InfoEntry);
            if (old != null) old.Delete();
            using (var writer = new StreamWriter(wim.CreateEntry(InfoEntry).Open()))
            {
                writer.Write(info.OuterXml);
            }
        }

        private static XmlElement Image(XmlDocument info, int index)
        {
            return (XmlElement)info.SelectSingleNode("/WIM/IMAGE[@INDEX='" + index + "']");
        }

        /// <summary>
        /// Prints only the path and image count before the XML, while ImageX also shows the WIM's
        /// GUID, compression, part number and attributes.
        /// </summary>
        private static int Info(string wimFile)
        {
            using (ZipArchive wim = ZipFile.OpenRead(wimFile))
            {
                XmlDocument info = ReadInfo(wim);
                Console.WriteLine();
                Console.WriteLine("WIM Information:");
                Console.WriteLine("----------------");
                Console.WriteLine("Path:        " + wimFile);
                Console.WriteLine("Image Count: " + info.SelectNodes("/WIM/IMAGE").Count);
                Console.WriteLine();
                Console.WriteLine("Available Image Choices:");
                Console.WriteLine("------------------------");
                var text = new StringBuilder();
                using (XmlWriter writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
                {
                    info.DocumentElement.WriteTo(writer);
                }
                Console.WriteLine(text.ToString());
            }
            Console.WriteLine();
            Console.WriteLine("Successfully completed the operation.");
            return 0;
        }

        private static void AddFiles(ZipArchive wim, string sourceDir, int index)
        {
            string root = Path.GetFullPath(sourceDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            foreach (string dir in Directory.GetDirectories(root, "*", SearchOption.AllDirectories))
            {
                wim.CreateEntry(index + "/" + dir.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/') + "/");
            }
            foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
            {
                if (Path.GetFileName(file) == MountMarker) continue;
                wim.CreateEntryFromFile(file, index + "/" + file.Substring(root.Length).Replace(Path.DirectorySeparatorChar, '/'));
            }
        }

        private static void RemoveImageFiles(ZipArchive wim, int index)
        {
            foreach (ZipArchiveEntry entry in wim.Entries.Where(e => e.FullName.StartsWith(index + "/")).ToList())
            {
                entry.Delete();
            }
        }

        /// <summary>
        /// Switches such as /compress are ignored, and the new image entry gets no file or
        /// directory counts, sizes or times, nor is TOTALBYTES updated, unlike ImageX.
        /// </summary>
        private static int Capture(string sourceDir, string wimFile, string name, string[] args)
        {
            if (!Directory.Exists(sourceDir)) throw new DirectoryNotFoundException("The source folder was not found: " + sourceDir);
            string arch = Shared.Switch(args, "arch") ?? "x86";
            string archCode = arch == "amd64" || arch == "x64" ? "9" : arch == "ia64" ? "6" : "0";
            string[] version = (Shared.Switch(args, "version") ?? "6.1.7600").Split('.');
            string systemRoot = Directory.GetDirectories(sourceDir).Select(Path.GetFileName)
                .FirstOrDefault(d => String.Compare(d, "Windows", StringComparison.OrdinalIgnoreCase) == 0) ?? "WINDOWS";
            using (ZipArchive wim = ZipFile.Open(wimFile, ZipArchiveMode.Update))
            {
                XmlDocument info = ReadInfo(wim);
                int index = info.SelectNodes("/WIM/IMAGE").Count + 1;
                XmlElement image = info.CreateElement("IMAGE");
                image.SetAttribute("INDEX", index.ToString());
                image.InnerXml = "<NAME></NAME><WINDOWS><ARCH>" + archCode + "</ARCH><SYSTEMROOT>" + systemRoot + "</SYSTEMROOT><VERSION><MAJOR>"
                    + version[0] + "</MAJOR><MINOR>" + (version.Length > 1 ? version[1] : "0") + "</MINOR><BUILD>" + (version.Length > 2 ? version[2] : "0")
                    + "</BUILD><SPBUILD>" + (version.Length > 3 ? version[3] : "0") + "</SPBUILD></VERSION></WINDOWS>";
                image["NAME"].InnerText = name;
                info.DocumentElement.AppendChild(image);
                AddFiles(wim, sourceDir, index);
                WriteInfo(wim, info);
                Console.WriteLine("Captured image " + index + " (" + name + ") into " + wimFile);
            }
            return 0;
        }

        /// <summary>
        /// Extracts copies of the image's files into the folder, while ImageX mounts the WIM in
        /// place without copying.
        /// </summary>
        private static int Mount(string wimFile, int index, string mountDir)
        {
            Directory.CreateDirectory(mountDir);
            if (File.Exists(Path.Combine(mountDir, MountMarker))) throw new IOException("An image is already mounted at " + mountDir);
            using (ZipArchive wim = ZipFile.OpenRead(wimFile))
            {
                if (Image(ReadInfo(wim), index) == null) throw new ArgumentException("The image index " + index + " does not exist.");
                string prefix = index + "/";
                foreach (ZipArchiveEntry entry in wim.Entries.Where(e => e.FullName.StartsWith(prefix)))
                {
                    string target = Path.Combine(mountDir, entry.FullName.Substring(prefix.Length).Replace('/', Path.DirectorySeparatorChar));
                    if (entry.FullName.EndsWith("/"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
            File.WriteAllText(Path.Combine(mountDir, MountMarker), Path.GetFullPath(wimFile) + "\n" + index + "\n");
            Console.WriteLine("Mounting: [" + wimFile + ", " + index + "] -> [" + mountDir + "]");
            Console.WriteLine("Successfully mounted image (Read-Write).");
            return 0;
        }

        private static int Unmount(string mountDir, bool commit)
        {
            string marker = Path.Combine(mountDir, MountMarker);
            if (!File.Exists(marker)) throw new IOException("No image is mounted at " + mountDir);
            string[] mount = File.ReadAllLines(marker);
            int index = Int32.Parse(mount[1]);
            if (commit)
            {
                using (ZipArchive wim = ZipFile.Open(mount[0], ZipArchiveMode.Update))
                {
                    RemoveImageFiles(wim, index);
                    AddFiles(wim, mountDir, index);
                }
                Console.WriteLine("Committing changes to image " + index + " of " + mount[0]);
            }
            foreach (string dir in Directory.GetDirectories(mountDir)) Directory.Delete(dir, true);
            foreach (string file in Directory.GetFiles(mountDir)) File.Delete(file);
            Console.WriteLine("Successfully unmounted image.");
            return 0;
        }

        /// <summary>
        /// /boot is ignored here, so no image is marked bootable, unlike ImageX, which marks the
        /// exported image as the boot image of the destination WIM.
        /// </summary>
        private static int Export(string sourceWim, int index, string destWim, string name)
        {
            string work = Path.Combine(Path.GetTempPath(), "imagex-" + Guid.NewGuid().ToString("N"));
            try
            {
                Mount(sourceWim, index, work);
                XmlElement source;
                using (ZipArchive wim = ZipFile.OpenRead(sourceWim))
                {
                    source = Image(ReadInfo(wim), index);
                }
                File.Delete(Path.Combine(work, MountMarker));
                using (ZipArchive wim = ZipFile.Open(destWim, ZipArchiveMode.Update))
                {
                    XmlDocument info = ReadInfo(wim);
                    int newIndex = info.SelectNodes("/WIM/IMAGE").Count + 1;
                    var image = (XmlElement)info.ImportNode(source, true);
                    image.SetAttribute("INDEX", newIndex.ToString());
                    image["NAME"].InnerText = name;
                    info.DocumentElement.AppendChild(image);
                    AddFiles(wim, work, newIndex);
                    WriteInfo(wim, info);
                }
            }
            finally
            {
                if (Directory.Exists(work)) Directory.Delete(work, true);
            }
            Console.WriteLine("Exported image " + index + " of " + sourceWim + " to " + destWim);
            Console.WriteLine("Successfully exported image.");
            return 0;
        }
    }
}
