// Stand-in for Java Web Start (javaws.exe), which the KVM launch runs with a downloaded .jnlp file. It reads the
// launch file and records the application it would start in "<file>.launched" beside it.
using System;
using System.IO;
using System.Linq;
using System.Xml;

namespace Calranex.Javaws
{
    /// <summary>
    /// javaws.exe FILE.jnlp: checks the launch file and records the main class, arguments and code base it names.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !File.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: javaws.exe FILE.jnlp");
                return 2;
            }
            XmlDocument jnlp = new XmlDocument();
            jnlp.Load(args[0]);
            XmlElement application = jnlp.SelectSingleNode("/jnlp/application-desc") as XmlElement;
            if (application == null)
            {
                Console.Error.WriteLine("{0} is not a Java Web Start application file", args[0]);
                return 1;
            }
            string launch = string.Format("{0} {1} {2}", jnlp.DocumentElement.GetAttribute("codebase"), application.GetAttribute("main-class"),
                string.Join(" ", application.SelectNodes("argument").OfType<XmlNode>().Select(x => x.InnerText)));
            File.WriteAllText(args[0] + ".launched", launch + Environment.NewLine);
            Console.WriteLine("Launched " + launch);
            return 0;
        }
    }
}
