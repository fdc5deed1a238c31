/*
 * Times an operation with a Stopwatch started at construction and, on StopAndLogTime or Dispose,
 * submits the elapsed milliseconds as a PerformanceCounter through ClientCounterManager on a
 * thread-pool thread. The installation id attached to each counter is read lazily from
 * OtlUserSettings and cached in a static field. SendDataAsync can also be called directly for
 * durations measured elsewhere.
 */
namespace MelneRia {
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Threading;
    using log4net;
    using Otl.Analytics.Client;
    using Otl.Analytics.Client.Analytics.Services;
    using PerformanceCounter = Otl.Analytics.Client.Analytics.Services.PerformanceCounter;

    /// <summary>
    /// use this class for measuring an operation duration
    /// </summary>
    /// <seealso cref="Dispose"/>
    /// <seealso cref="StopAndLogTime"/>
    /// <example> <code>
    /// using (new DurationInstrumentation("InsertDateShape", DurationInstrumentation.GroupNames.RibbonOperations))
    /// {
    /// }
    /// 
    /// or 
    /// 
    /// var durationInstrumentation = new DurationInstrumentation("LoadWebContent", DurationInstrumentation.GroupNames.WpfWizard);
    /// durationInstrumentation.StopAndLogTime();
    /// </code>
    /// </example>
    [Obfuscation(Exclude = true, Feature = "renaming")]
    internal sealed class DurationInstrumentation : IDisposable
    {
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Guid.Empty means not yet loaded; if the settings return Guid.Empty, the lookup repeats
        /// on every read.
        /// </summary>
        private static Guid _installationId;

        private readonly string _operationName;
        private readonly string _groupName;
        private readonly Stopwatch _stopwatch;

        private static Guid InstallationId
        {
            get
            {
                if (_installationId == Guid.Empty)
                {
                    _installationId = OtlUserSettings.GetInstallationId();
                }

                return _installationId;
            }
        }

        public DurationInstrumentation(string operationName, string groupName)
        {
            _operationName = operationName;
            _groupName = groupName;

            _stopwatch = new Stopwatch();
            // Timing starts here, so the measured span covers everything between construction and
            // the first stop.
            _stopwatch.Start();
        }

        /// <summary>
        /// Stop the operation and measure its time
        /// </summary>
        public void StopAndLogTime()
        {
            // The IsRunning check makes stopping happen once: calling StopAndLogTime and then
            // disposing sends a single counter.
            if (_stopwatch.IsRunning)
            {
                _stopwatch.Stop();

                // ElapsedMilliseconds is a whole number of milliseconds, widened to decimal for
                // the counter value.
                SendDataAsync(_groupName, _operationName, _stopwatch.ElapsedMilliseconds);
            }
        }

        /// <summary>
        /// external counters related to Wizard and Ribbon operations should use this method too
        /// </summary>
        public static void SendDataAsync(string groupName, string operatinName, decimal miliseconds)
        {
            // Failures inside the work item, including those from ClientCounterManager, are logged
            // and swallowed; the caller gets neither a result nor an error.
            var workItem = new WaitCallback(state =>
                {
                    try
                    {
                        var manager = new ClientCounterManager();
                        var counter = new PerformanceCounter
                                          {
                                              InstallationId = InstallationId,
                                              Name = operatinName,
                                              GroupName = groupName,
                                              Value = miliseconds
                                          };

                        manager.Add(counter);
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex);
                    }
                });

            // Returns at once; the counter is submitted later on a pool thread, with no set order
            // relative to other submissions.
            ThreadPool.QueueUserWorkItem(workItem);
        }

        public void Dispose()
        {
            StopAndLogTime();
        }

        /// <summary>
        /// Group name strings for the groupName parameter; they are sent exactly as given.
        /// </summary>
        public class GroupNames
        {
            public const string WpfWizard = "WpfWizard";
            public const string TimelineRendering = "TimelineRendering";
            public const string RibbonOperations = "RibbonOperations";
            public const string PowerpointEventHandlers = "PowerpointEventHandlers";
        }
    }
}
