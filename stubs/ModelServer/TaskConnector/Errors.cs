// Stand-in for the model server's client library: the error codes and the exception of the task connector.
namespace Novapoint.Service.TaskConnector
{
    public enum ErrorCode
    {
        NoError = 0,
        QUADRI_ERROR = -1,
        Unknown = -2, Undefined = -2,
        AGENT_NOT_RUNNING = -3, QuadriNotRunning = -3,
        NO_ACTIVE_MODEL = -4, NoActiveModel = -4,
        TASK_NOT_FOUND = -5, TaskNotFound = -5,
        TASK_IS_READONLY = -6, TaskIsReadOnly = -6,
        NO_TEMPLATE = -7, NoTemplate = -7,
        ErrorVersionNumberCheckQuadri = -8,
        ErrorTaskConnectorDll = -9,
        TaskHasSuccessors = -21,
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorCode code, string message) : base(message)
        {
            Code = code;
        }

        public ErrorCode Code { get; }
    }
}
