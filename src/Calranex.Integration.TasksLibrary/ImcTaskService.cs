/*
 * A per-session WCF service that allows concurrent calls and passes start and cancel requests for
 * a task ID to the shared Proxy instance, returning its TaskResponse. The first instance created
 * also hooks the app domain's assembly resolution. From then on, assemblies the runtime cannot
 * find are loaded from a Bin folder under an install directory read from the registry.
 */
using System;
using System.ServiceModel;
using Calranex.Integration.Types;
using Calranex.Integration.Proxy;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Calranex.Integration.TasksLibrary
{
    [ServiceBehavior(AutomaticSessionShutdown = false,
    InstanceContextMode = InstanceContextMode.PerSession,
    ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class ImcTaskService : IImcTaskService
    {
        string _configMgrAdminUIPath;
        /// <summary>
        /// Shared by all sessions so the AssemblyResolve handler is added once per app domain, not
        /// once per session.
        /// </summary>
        private static readonly object _resolveLock = new object();
        private static bool _resolveSubscribed;

        public ImcTaskService()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Sessions may be constructed concurrently, so the check and the set of the flag must
            // happen together.
            lock (_resolveLock)
            {
                if (!_resolveSubscribed)
                {
                    currentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);
                    _resolveSubscribed = true;
                }
            }
        }

        public TaskResponse StartTask(string TaskId)
        {
            // Forwards the ID unchanged and returns the proxy's response as is.
            return Calranex.Integration.Proxy.Proxy.Instance.StartTask(TaskId);
        }

        public TaskResponse CancelTask(string TaskId)
        {
            return Calranex.Integration.Proxy.Proxy.Instance.CancelTask(TaskId);
        }
        
        /// <summary>
        /// To load ConfigMgr dlls
        /// </summary>
        public string ConfigMgrAdminUIPath
        {
            get
            {
                // Tries the native setup key first, then the 32-bit node path.
                RegistryKey localMachineRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\ConfigMgr10\Setup");
                if (localMachineRegistryKey != null)
                {
                    _configMgrAdminUIPath = localMachineRegistryKey.GetValue("UI Installation Directory").ToString();
                }
                else
                {
                    localMachineRegistryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\ConfigMgr10\setup");
                    if (localMachineRegistryKey != null)
                    {
                        _configMgrAdminUIPath = localMachineRegistryKey.GetValue("UI Installation Directory").ToString();
                    }
                }
                // If neither key exists, this returns the value from an earlier read, or null if
                // none succeeded.
                return _configMgrAdminUIPath;
            }
        }

        private Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            Assembly assembly = null;
            try
            {
                string assemblyPath = string.Empty;
                // A display name looks like "Name, Version=..., Culture=..., PublicKeyToken=...",
                // so the first part is the simple name.
                string[] assemblyDetails = args.Name.Split(',');
                // This one name is loaded as an .exe from the Bin folder, and every other name as
                // a .dll.
                if (assemblyDetails[0].Trim().Equals("Microsoft.ConfigurationManagement"))
                {
                    assemblyPath = Path.Combine(Path.Combine(ConfigMgrAdminUIPath, "Bin"), string.Format("{0}.exe", assemblyDetails[0].Trim()));
                }
                else
                {
                    assemblyPath = Path.Combine(Path.Combine(ConfigMgrAdminUIPath, "Bin"), string.Format("{0}.dll", assemblyDetails[0].Trim()));
                }
                assembly = Assembly.LoadFrom(assemblyPath);
            }
            catch (Exception)
            { }
            // Any failure leaves this null, so the runtime reports the original load failure.
            return assembly;
        }
    }
}
