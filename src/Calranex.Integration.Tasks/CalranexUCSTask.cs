/*
 * Surfaces the address, credentials and resource id of the task's CalranexServer as read-only
 * properties, and lets a task record a failure.
 */
using Calranex.Integration.Types;
using System.Xml.Serialization;
namespace Calranex.Integration.Tasks
{
	public class CalranexUCSTask : TaskStatusInformation
	{
		public string CIMCIP
		{
			get
			{
				return this.CalranexServer.IPAddress;
			}
		}
		/// <summary>
		/// Credentials are left out of XML serialization of the task.
		/// </summary>
		[XmlIgnore]
		public GARVILIACredentials GARVILIACredential
		{
			get
			{
				return this.CalranexServer.Credentials;
			}
		}
		public string ResourceId
		{
			get
			{
				return this.CalranexServer.ResourceId;
			}
		}
		public virtual void RunConfigurationTask(object data)
		{
		}
		public void SetFailedStatus(string message)
		{
			this.StatusMessage = message;
			this.Status = TaskStatus.InCompleteWithErrors;
		}
	}
}
