/*
 * Declares the WCF contract for starting and cancelling a task by ID, each returning a
 * TaskResponse.
 */
using System.ServiceModel;
using Calranex.Integration.Types;

namespace Calranex.Integration.TasksLibrary
{
    [ServiceContract]
    public interface IImcTaskService
    {
        [OperationContract]
        TaskResponse StartTask(string TaskIds);

        [OperationContract]
        TaskResponse CancelTask(string TaskId);
    }
}
