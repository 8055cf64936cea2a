/*
 * Turns a task ID from the site into a task object, runs it on a background thread and writes each
 * change of its status back to the site. The shared state is the table of running tasks keyed by
 * task ID, guarded by _lock. StartTask adds to the table, while CancelTask and the worker's
 * finally block remove from it. Every call shares one site connection, opened at first use. Each
 * running task locks its own RunningTask object around status writes, so CancelTask can detach the
 * reporter without cutting a write in half.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using Calranex.Integration.Common;
using Calranex.Integration.ConfigurationManager;
using Calranex.Integration.Tasks;
using Calranex.Integration.TasksLibrary.Properties;
using Calranex.Integration.Types;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Calranex.Integration.Proxy
{
    /// <summary>
    /// Starts and cancels the configuration tasks that the site holds. Each task runs on a worker thread
    /// and every change of its status is written to the site.
    /// </summary>
    public sealed class Proxy
    {
        #region Declarations

        /// <summary>
        /// When this setting is empty or missing, the local machine name is used instead.
        /// </summary>
        private const string SITESERVERSETTING = "SiteServer";
        /// <summary>
        /// This is also the type named in the error when an OS deployment's sub-task is not
        /// allowed.
        /// </summary>
        private const string OSDEPLOYMENT = "Hardware Provisioning and OS Deployment";

        private static readonly Proxy _instance = new Proxy();
        /// <summary>
        /// Holds each task from its start until it ends or is cancelled, keyed by TaskID, and is
        /// only touched under _lock.
        /// </summary>
        private readonly Dictionary<string, RunningTask> _runningTasks = new Dictionary<string, RunningTask>();
        /// <summary>
        /// Guards both the task table and the one-time creation of the connection.
        /// </summary>
        private readonly object _lock = new object();
        private WqlConnectionManager _connection;

        /// <summary>
        /// A started task, its worker thread and the handler that reports its status.
        /// </summary>
        private class RunningTask
        {
            public CalranexUCSTask Task;
            public Thread Worker;
            /// <summary>
            /// Lists the top-level task plus any OS deployment sub-tasks, so that the same list can
            /// unhook Reporter at cancel.
            /// </summary>
            public List<CalranexUCSTask> ReportedTasks = new List<CalranexUCSTask>();
            /// <summary>
            /// One handler is shared by all the reported tasks, and the RunningTask instance itself
            /// is the lock around its writes.
            /// </summary>
            public PropertyChangedEventHandler Reporter;
        }

        #endregion

        #region Constructor

        private Proxy()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The one proxy of the service.
        /// </summary>
        public static Proxy Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// The connection to the site server named by the setting "SiteServer"; made at first use.
        /// </summary>
        private WqlConnectionManager Connection
        {
            get
            {
                lock (_lock)
                {
                    // A failed connect throws before _connection is set, so the next use tries to
                    // connect again.
                    if (_connection == null)
                    {
                        string siteServer = System.Configuration.ConfigurationManager.AppSettings[SITESERVERSETTING];
                        WqlConnectionManager connection = new WqlConnectionManager(new SmsNamedValuesDictionary());
                        if (!connection.Connect(string.IsNullOrEmpty(siteServer) ? Environment.MachineName : siteServer))
                        {
                            throw new InvalidOperationException(string.Format(Resources.SiteNotConnected, siteServer));
                        }
                        _connection = connection;
                    }
                    return _connection;
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Starts the configuration task the site holds under the given ID.
        /// </summary>
        /// <param name="taskId">TaskID of an SMS_CalranexImcConfigurationTask</param>
        /// <returns>Whether the task was started</returns>
        public TaskResponse StartTask(string taskId)
        {
            // The response starts as failed, and only a start that passes every check sets
            // Success. Any exception becomes its message.
            TaskResponse response = new TaskResponse { TaskId = taskId, Success = false };
            try
            {
                // One wrapper serves both the creation of the task and every status write the
                // reporter makes.
                ConfigMgrWrapper wrapper = new ConfigMgrWrapper(this.Connection);
                string error;
                // A missing task, a missing server or an unknown type come back as null with error
                // text rather than as an exception.
                CalranexUCSTask task = this.CreateTask(wrapper, taskId, out error);
                if (task == null)
                {
                    response.Message = error;
                    return response;
                }

                RunningTask runningTask = new RunningTask { Task = task };
                // The sender is the task whose property changed, so a change in a sub-task is
                // written under the sub-task's own ID.
                runningTask.Reporter = (sender, e) =>
                {
                    if (e.PropertyName == "Status" || e.PropertyName == "StatusMessage")
                    {
                        // The lock serialises writes from the task and its sub-tasks, and it makes
                        // CancelTask wait for a write in progress.
                        lock (runningTask)
                        {
                            this.ReportStatus(wrapper, (CalranexUCSTask)sender);
                        }
                    }
                };
                runningTask.ReportedTasks.Add(task);
                OSDeploymentTask osdTask = task as OSDeploymentTask;
                if (osdTask != null)
                {
                    runningTask.ReportedTasks.AddRange(new CalranexUCSTask[] { osdTask.FirmwareUpdateTask, osdTask.RAIDTask, osdTask.BiosConfigTask, osdTask.GarviliaConfigurationTask, osdTask.VicConfigurationTask });
                    // Only the sub-tasks named in the extra data are set, so the empty slots are
                    // dropped before the handlers are attached.
                    runningTask.ReportedTasks.RemoveAll(x => x == null);
                }
                // A background thread does not keep the process alive, and naming it after the
                // task ID identifies it.
                runningTask.Worker = new Thread(() => this.RunTask(runningTask)) { IsBackground = true, Name = taskId };

                // One task at a time on a server: none started here, none running or in progress in the site
                lock (_lock)
                {
                    // The start is refused if the same ID is already here, if another task here
                    // has the same server, or if the site reports a task on that server. The site
                    // is queried inside the lock, so two starts for one server cannot both pass.
                    if (_runningTasks.ContainsKey(taskId) || _runningTasks.Values.Any(x => x.Task.ResourceId == task.ResourceId)
                        || wrapper.IsTaskRunningOnServer(task.ResourceId))
                    {
                        response.Message = string.Format(Resources.TaskAlreadyRunning, taskId);
                        return response;
                    }
                    // The entry is registered before the worker starts, so RunTask's finally block
                    // finds it even when the task ends at once.
                    _runningTasks[taskId] = runningTask;
                }
                // The handlers are attached only after the checks, so a refused start writes no
                // status.
                runningTask.ReportedTasks.ForEach(x => x.PropertyChanged += runningTask.Reporter);
                runningTask.Worker.Start();

                GARVILIAApplicationLogger.Instance.LogInfo(task.HostName, string.Format(Resources.TaskStarted, taskId), task.TaskType);
                response.Success = true;
                // This is the status just after the thread starts, and the worker may already have
                // changed it.
                response.Status = task.Status.ToString();
                response.Message = string.Format(Resources.TaskStarted, taskId);
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while starting the task " + taskId, ex);
                response.Message = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Cancels a running task: its worker is stopped and the task is marked as cancelled in the site.
        /// </summary>
        /// <param name="taskId">TaskID of a started task</param>
        /// <returns>Whether the task was cancelled</returns>
        public TaskResponse CancelTask(string taskId)
        {
            TaskResponse response = new TaskResponse { TaskId = taskId, Success = false };
            try
            {
                RunningTask runningTask;
                lock (_lock)
                {
                    // The null check comes first because Dictionary throws on a null key.
                    if (taskId == null || !_runningTasks.TryGetValue(taskId, out runningTask))
                    {
                        response.Message = string.Format(Resources.TaskNotRunning, taskId);
                        return response;
                    }
                    // The entry is removed first, so a second cancel answers "not running" and the
                    // worker's finally block finds nothing to remove.
                    _runningTasks.Remove(taskId);
                }

                // Stop reporting before the worker is stopped, never in the middle of a status write
                lock (runningTask)
                {
                    runningTask.ReportedTasks.ForEach(x => x.PropertyChanged -= runningTask.Reporter);
                    // The abort raises ThreadAbortException in the worker, which RunTask catches
                    // and resets.
                    runningTask.Worker.Abort();
                }
                // The wait is at most 30 seconds, and cancellation goes on whether or not the
                // thread has ended.
                runningTask.Worker.Join(TimeSpan.FromSeconds(30));

                // The handlers are detached by now, so the cancelled status is written directly,
                // through a new wrapper.
                runningTask.Task.SetFailedStatus(Resources.TaskCancelled);
                this.ReportStatus(new ConfigMgrWrapper(this.Connection), runningTask.Task);
                GARVILIAApplicationLogger.Instance.LogInfo(runningTask.Task.HostName, Resources.TaskCancelled, taskId);

                response.Success = true;
                response.Status = runningTask.Task.Status.ToString();
                response.Message = Resources.TaskCancelled;
            }
            catch (Exception ex)
            {
                GARVILIAApplicationLogger.Instance.LogError("Exception while cancelling the task " + taskId, ex);
                response.Message = ex.Message;
            }
            return response;
        }

        /// <summary>
        /// Creates the task class that the task's type names, from the task's row in the site and its server.
        /// </summary>
        private CalranexUCSTask CreateTask(ConfigMgrWrapper wrapper, string taskId, out string error)
        {
            error = null;
            IResultObject taskInfo = wrapper.GetTaskInfo(taskId);
            if (taskInfo == null)
            {
                error = string.Format(Resources.TaskNotFound, taskId);
                return null;
            }

            // The row's ServerID is looked up as a resource ID.
            CalranexUCSServer server = wrapper.GetSystemByResourceID(taskInfo["ServerID"].StringValue);
            if (server == null)
            {
                error = string.Format(Resources.ServerNotFound, taskId);
                return null;
            }

            string taskType = taskInfo["TaskType"].StringValue;
            string extraData = taskInfo["ExtraData"].StringValue;
            CalranexUCSTask task;
            // Each type accepts two names, except OS deployment, which accepts one. Any other name
            // returns null with TaskTypeNotSupported.
            switch (taskType)
            {
                case "Calranex IMC Configuration":
                case "GarviliaAdmin":
                    task = new GarviliaConfigurationTask(this.Connection, wrapper.SiteCode);
                    break;
                case "BIOS Configuration":
                case "BIOSRule":
                    task = new BiosConfigurationTask();
                    break;
                case "RAID Configuration":
                case "RAIDRule":
                    task = new RAIDConfigurationTask(this.Connection);
                    break;
                case "Firmware Update":
                case "FirmwareUpgradeRule":
                    task = new FirmwareUpdateTask();
                    break;
                case "VIC Adapter Configuration":
                case "VicAdapter":
                    task = new VicAdaptorConfigurationTask(this.Connection);
                    break;
                case OSDEPLOYMENT:
                    task = new OSDeploymentTask();
                    break;
                default:
                    error = string.Format(Resources.TaskTypeNotSupported, taskId, taskType);
                    return null;
            }

            task.TaskId = taskId;
            task.CalranexServer = server;
            task.TaskData = taskInfo["TaskData"].StringValue;
            task.ExtraData = extraData;

            FirmwareUpdateTask firmwareTask = task as FirmwareUpdateTask;
            if (firmwareTask != null)
            {
                // The firmware profile is read from the profile data, and its password is
                // decrypted with the site code.
                firmwareTask.FirmwareProfile = Utilities.DeSerialize<FirmwareUpdateProfile>(new StringReader(task.ConfigurationProfile.ProfileData));
                firmwareTask.FirmwareProfile.Password = Utilities.Decrypt(firmwareTask.FirmwareProfile.Password, wrapper.SiteCode);
            }

            // The OS deployment names its sub-tasks by their IDs in its extra data, and its profile
            // data holds the share of the boot image when it boots from virtual media.
            OSDeploymentTask osdTask = task as OSDeploymentTask;
            if (osdTask != null)
            {
                // IDs are split on commas or semicolons, empty entries are dropped and each ID is
                // trimmed, so "12, 15;;" gives "12" and "15".
                foreach (string subTaskId in (extraData ?? string.Empty).Split(new char[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    CalranexUCSTask subTask = this.CreateTask(wrapper, subTaskId.Trim(), out error);
                    // The sub-tasks are created recursively. A nested OS deployment is refused,
                    // and any failing sub-task fails the whole task.
                    if (subTask == null || subTask is OSDeploymentTask)
                    {
                        // An error from the recursive call is kept, and the generic message is
                        // used only when a nested OS deployment left none.
                        error = error ?? string.Format(Resources.TaskTypeNotSupported, subTaskId, OSDEPLOYMENT);
                        return null;
                    }
                    // Each slot changes only when the sub-task is of its type, so a later ID of
                    // the same type replaces an earlier one.
                    osdTask.FirmwareUpdateTask = subTask as FirmwareUpdateTask ?? osdTask.FirmwareUpdateTask;
                    osdTask.RAIDTask = subTask as RAIDConfigurationTask ?? osdTask.RAIDTask;
                    osdTask.BiosConfigTask = subTask as BiosConfigurationTask ?? osdTask.BiosConfigTask;
                    osdTask.GarviliaConfigurationTask = subTask as GarviliaConfigurationTask ?? osdTask.GarviliaConfigurationTask;
                    osdTask.VicConfigurationTask = subTask as VicAdaptorConfigurationTask ?? osdTask.VicConfigurationTask;
                }
                // Empty profile data leaves IsVMediaBoot at its default.
                if (!string.IsNullOrEmpty(task.ConfigurationProfile.ProfileData))
                {
                    osdTask.BootMediaInformation = Utilities.DeSerialize<ShareInformation>(new StringReader(task.ConfigurationProfile.ProfileData));
                    osdTask.IsVMediaBoot = true;
                }
            }
            return task;
        }

        /// <summary>
        /// Runs a started task on its worker thread.
        /// </summary>
        private void RunTask(RunningTask runningTask)
        {
            try
            {
                runningTask.Task.RunConfigurationTask(null);
            }
            catch (ThreadAbortException)
            {
                // ResetAbort stops the abort from being raised again at the end of the catch, so
                // the thread ends through the finally block.
                Thread.ResetAbort();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged here, and no failed status is written for them in
                // this method.
                GARVILIAApplicationLogger.Instance.LogError(runningTask.Task.HostName, "Exception while running the task " + runningTask.Task.TaskId, ex);
            }
            finally
            {
                lock (_lock)
                {
                    RunningTask current;
                    // The entry is removed only if it is this same RunningTask, because a cancel
                    // may have removed it and a new start under the same ID may have registered
                    // another.
                    if (_runningTasks.TryGetValue(runningTask.Task.TaskId, out current) && current == runningTask)
                    {
                        _runningTasks.Remove(runningTask.Task.TaskId);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the task's status and message to the site's SMS_CalranexImcTaskStatus.
        /// </summary>
        private void ReportStatus(ConfigMgrWrapper wrapper, CalranexUCSTask task)
        {
            // The status is sent as the name of its enum value.
            wrapper.UpdateTaskStatus(task.TaskId, task.Status.ToString(), task.StatusMessage, task.TaskType, task.CalranexServer);
        }

        #endregion
    }
}
