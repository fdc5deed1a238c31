/*
 * Starts a delegate as a task and returns the running task, so callers can await it.
 */
namespace MelneRia
{
    using System;
    using System.Threading.Tasks;
    using System.Diagnostics.CodeAnalysis;
    internal static class AsyncUtility
    {

        [SuppressMessage("Style", "VSTHRD200:Use \"Async\" suffix for async methods", Justification = "Class name is AsyncUtility")]
        internal static Task RunActionAsync(Action action)
        {
            if (action == null)
            {
                // Awaiting this null result throws, so callers check for it first.
                return null;
            }
            var task = new Task(action);
            task.Start();
            return task;
        }
    }
}
