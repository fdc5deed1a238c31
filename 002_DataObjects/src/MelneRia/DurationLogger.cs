/*
 * Times an operation inside a using block. Construction records DateTime.Now and logs "<name>
 * started" at Debug level, and Dispose logs the elapsed milliseconds through the shared log4net
 * logger.
 */
using System;
using System.Reflection;
using log4net;

namespace MelneRia
{
    public sealed class DurationLogger : IDisposable
    {
        private readonly DateTime _startTime;

        private string _operationName;

        /// <summary>
        /// Named after DurationLogger, taken from the declaring type of the running method.
        /// </summary>
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public DurationLogger(string operationName)
        {
            _operationName = operationName;
            _startTime = DateTime.Now;

            var message = String.Format("{0} started", _operationName);
            Logger.Debug(message);
        }

        public void Dispose()
        {
            var duration = DateTime.Now - _startTime;

            var message = String.Format("{0} finished, duration: {1} milliseconds", _operationName, duration.TotalMilliseconds);
            Logger.Debug(message);

            _operationName = null;
        }
    }
}
