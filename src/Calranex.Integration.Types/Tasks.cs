using System;
using System.Runtime.Serialization;

namespace Calranex.Integration.Types
{
    /// <summary>
    /// States of a configuration task; the name is what the site stores.
    /// </summary>
    public enum TaskStatus
    {
        /// <summary>
        /// Some members differ only in casing, such as InProgress and INPROGRESS. Since the stored
        /// text is the name, a case-sensitive match treats them as distinct values.
        /// </summary>
        None,
        Waiting,
        Running,
        InProgress,
        INPROGRESS,
        ClaimedForConfiguration,
        PostConfigurationSucceeded,
        PostConfigurationFailed,
        Success,
        Succeed,
        OK,
        COMPLETED,
        InCompleteWithErrors,
        Failed
    }

    /// <summary>
    /// A configuration task queued in the site for one server.
    /// </summary>
    public class ConfigurationTask
    {
        public string TaskId { get; set; }

        public string TaskData { get; set; }

        public string TaskType { get; set; }

        public string ExtraData { get; set; }

        public string ServerID { get; set; }

        public string Hostname { get; set; }

        /// <summary>
        /// Stored as text, not as the TaskStatus enum, so values outside the enum's names are kept
        /// as they are.
        /// </summary>
        public string TaskStatus { get; set; }
    }

    /// <summary>
    /// The status of a configuration task as the site keeps it.
    /// </summary>
    public class ConfigurationTaskStatus
    {
        public string HostName { get; set; }

        public string ServerID { get; set; }

        public string TaskType { get; set; }

        public string TaskId { get; set; }

        public string TaskStatus { get; set; }

        public string StatusMessage { get; set; }

        public string ErrorDetails { get; set; }

        public string ExtraData { get; set; }

        /// <summary>
        /// Not nullable, so an unset start or end holds DateTime.MinValue.
        /// </summary>
        public DateTime StartDateTime { get; set; }

        public DateTime EndDateTime { get; set; }
    }

    /// <summary>
    /// What the task service answers to a start or cancel request.
    /// </summary>
    [DataContract]
    public class TaskResponse
    {
        /// <summary>
        /// Only [DataMember] members are sent. No Name is given, so renaming a property changes its
        /// wire name.
        /// </summary>
        [DataMember]
        public bool Success { get; set; }

        [DataMember]
        public string TaskId { get; set; }

        [DataMember]
        public string Status { get; set; }

        [DataMember]
        public string Message { get; set; }
    }
}
