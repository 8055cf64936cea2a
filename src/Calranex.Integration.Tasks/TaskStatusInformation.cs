/*
 * Holds a task's identity, server, serialized configuration and progress, raising change
 * notifications when TaskData, TaskType, StatusMessage or Status is set; setting TaskData also
 * rebuilds ConfigurationProfile from it.
 */
using System.IO;
using Calranex.Integration.Common;
using Calranex.Integration.Types;
namespace Calranex.Integration.Tasks
{
	public class TaskStatusInformation : NotifyPropertyChanged
	{
		private string _taskData = string.Empty;
		private string _taskType = string.Empty;
		private string _statusMessage;
		private TaskStatus _status;
		/// <summary>
		/// Reads through CalranexServer, so that must be set before HostName is read.
		/// </summary>
		public string HostName
		{
			get
			{
				return this.CalranexServer.Name;
			}
		}
		public string TaskId
		{
			get;
			set;
		}
		public CalranexUCSServer CalranexServer
		{
			get;
			set;
		}
		public string ExtraData
		{
			get;
			set;
		}
		public string TaskData
		{
			get
			{
				return this._taskData;
			}
			set
			{
				this._taskData = value;
				// The profile is parsed before notifying, so listeners see it updated; if parsing
				// throws, _taskData already holds the new text and no notification is raised.
				this.ConfigurationProfile = Utilities.DeSerialize<CalranexConfigurationProfile>(new StringReader(this._taskData));
				base.OnPropertyChanged("TaskData");
			}
		}
		public CalranexConfigurationProfile ConfigurationProfile
		{
			get;
			set;
		}
		public string TaskType
		{
			get
			{
				return this._taskType;
			}
			set
			{
				this._taskType = value;
				base.OnPropertyChanged("TaskType");
			}
		}
		public string StatusMessage
		{
			get
			{
				return this._statusMessage;
			}
			set
			{
				this._statusMessage = value;
				base.OnPropertyChanged("StatusMessage");
			}
		}
		public TaskStatus Status
		{
			get
			{
				return this._status;
			}
			set
			{
				this._status = value;
				base.OnPropertyChanged("Status");
			}
		}
	}
}
