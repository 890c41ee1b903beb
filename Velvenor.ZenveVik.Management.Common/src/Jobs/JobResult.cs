namespace Velvenor.ZenveVik.Management.Common.Jobs
{
    /// <summary>
    /// The outcome of running a job: success, a message for the archive and optional content for
    /// the caller.
    /// </summary>
    public class JobResult
    {
        public JobResult(bool success, string message)
            : this(success, message, null)
        {
        }

        public JobResult(bool success, string message, object content)
        {
            Success = success;
            Message = message;
            Content = content;
        }

        public bool Success { get; private set; }

        public string Message { get; private set; }

        public object Content { get; private set; }
    }
}
