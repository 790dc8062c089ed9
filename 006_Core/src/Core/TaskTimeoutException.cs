using System;

namespace Core
{
    /// <summary>
    /// A task given a time limit (QuadeliaClient.ExecuteTask) that did not end within it.
    /// </summary>
    public class TaskTimeoutException : TimeoutException
    {
        public TaskTimeoutException(int milliseconds)
            : base(String.Format("The task did not end within {0} ms", milliseconds))
        {
        }
    }
}
