/*
 * Collects per-month usage counters stored on the machine, turns them into InstallationCounters
 * packets and submits them through ClientCounterManager on a thread-pool thread. A caller checks
 * ShouldSendAnalytics, which looks at the user's opt-in setting and at the last submission time
 * kept in an isolated-storage file, then calls SendAnalyticsAsync and listens to
 * SendAnalyticsComplete. The worker gathers eligible months, submits each one, optionally deletes
 * the months that were accepted, and then records the current UTC time as the last submission. The
 * two flags decide whether the current, unfinished month is included and whether accepted months
 * are removed.
 */
namespace MelneRia
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using DataObjects;
    using log4net;
    using Otl.Analytics.Client;
    using Otl.Analytics.Client.Analytics.Services;
    using Counter = Otl.Analytics.Client.Analytics.Services.Counter;

    internal sealed class AnalyticsManager
    {
        /// <summary>
        /// Name of the isolated-storage file holding the last submission time as invariant-culture
        /// UTC text.
        /// </summary>
        private const string AnaliticsDateFileName = "otl_analiticsdate";
         
        /// <summary>
        /// Cached once per process by MinSubmissionIntervalInDays; null until the first read.
        /// </summary>
        private static int? _minSubmissionIntervalInDays;
         
        /// <summary>
        /// True by default, so months accepted by ClientCounterManager are removed from local
        /// storage unless a caller turns this off.
        /// </summary>
        private bool _deleteSentCounters = true;
         
        /// <summary>
        /// False by default, so only months that have already ended are submitted.
        /// </summary>
        private bool _sendCountersForCurrentMonth;

        /// <summary>
        ///     Get the period between counters sending in days.
        ///     A new counters packet should be sent only after this period of time had passed
        /// </summary>
        private static int MinSubmissionIntervalInDays
        {
            get
            {
                // The app setting is read only once, so later configuration changes are not seen
                // by this process; a non-numeric value makes int.Parse throw here.
                if (!_minSubmissionIntervalInDays.HasValue)
                {
                    var daysSpanInApplicationSettings = System.Configuration.ConfigurationManager.AppSettings.Get("MinSubmissionIntervalInDays");
                    if (!string.IsNullOrEmpty(daysSpanInApplicationSettings))
                    {
                        _minSubmissionIntervalInDays = int.Parse(daysSpanInApplicationSettings);
                    }
                    else
                    {
                        _minSubmissionIntervalInDays = 30; // default to 30 days if not configured
                    }
                }

                return _minSubmissionIntervalInDays.Value;
            }
        }

        /// <summary>
        ///     Specifies whether to send counters for current month or not
        /// </summary>
        public bool SendCountersForCurrentMonth
        {
            get { return _sendCountersForCurrentMonth; }
            set { _sendCountersForCurrentMonth = value; }
        }

        /// <summary>
        ///     Specifies whether to delete the counters that were sent to analytics after send completed
        /// </summary>
        public bool DeleteSentCounters
        {
            get { return _deleteSentCounters; }
            set { _deleteSentCounters = value; }
        }
        
        /// <summary>
        /// Get whether some amonut of days has passed since last counters submission previously sent,
        /// and therefore the counter packet should be sent
        /// </summary>
        public bool ShouldSendAnalytics()
        {
            if (!OtlUserSettings.GetSendUsageCounters())
            {
                return false;
            }

            var lastSentDate = GetLastSentDate();
            // Due when nothing was recorded or the last send is strictly before today minus the
            // interval: with 30 days, a send exactly 30 days ago is not yet due, one 31 days ago
            // is. An unreadable file yields null and so counts as due.
            if (!lastSentDate.HasValue || lastSentDate < DateTime.Today.AddDays((-1) * MinSubmissionIntervalInDays))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        ///     Raised when sending analytics has completed, successfully or with an error
        /// </summary>
        public event EventHandler<SendAnalyticsEventArgs> SendAnalyticsComplete;

        private void OnSendAnalyticsComplete(SendAnalyticsEventArgs eventArgs)
        {
            // Copies the delegate first so a handler unsubscribing between the null check and the
            // call cannot cause a null invocation.
            var eh = SendAnalyticsComplete;
            if (eh != null)
            {
                eh(this, eventArgs);
            }
        }

        /// <summary>
        /// Async send analytics in a background thread
        /// </summary>
        public void SendAnalyticsAsync()
        {
            // Returns at once; the outcome arrives only through SendAnalyticsComplete, raised on
            // the worker thread, so handlers that touch UI have to switch threads themselves.
            ThreadPool.QueueUserWorkItem(SendAnalyticsThreadMethod);
        }

        private void SendAnalyticsThreadMethod(object state)
        {
            Exception sendAnalyticsException = null;

            try
            {
                // Does not throw; read failures are logged and yield the months gathered before
                // the failure, possibly none.
                var installationCounters = GetInstallationCounters();

                foreach (var installationCounterDate in installationCounters.Keys)
                {
                    var installationCounter = installationCounters[installationCounterDate];

                    var manager = new ClientCounterManager();
                    // A month is deleted only when Add reports success and deletion is enabled;
                    // rejected months stay stored and are offered again on the next send.
                    if (manager.Add(installationCounter) && DeleteSentCounters)
                    {
                        RemoveInstallationCounter(installationCounterDate);
                    }
                }

                // Runs even if some or all Add calls returned false, so the next attempt waits the
                // full interval; it is skipped only when an exception escapes the loop.
                SetLastSentDateToNow();
            }
            catch (Exception ex)
            {
                sendAnalyticsException = ex;
            }
            finally
            {
                // Raised in every case; Exception is null when nothing escaped.
                OnSendAnalyticsComplete(new SendAnalyticsEventArgs(sendAnalyticsException));
            }
        }

        private void RemoveInstallationCounter(DateTime installationCounterDate)
        {
            try
            {
                // Deletion failures are only logged, so that month stays stored and may be sent
                // again.
                CountersManager.DeleteCountersForMonth(installationCounterDate.Month, installationCounterDate.Year);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Create a DateTime object for 1 of the month for the given counter key
        /// </summary>
        private DateTime ParseCounterKey(string counterKey)
        {
            // Keys are month.year; prefixing day 1 lets a key such as "7.yyyy" parse as the first
            // of July of that year. A key of another shape makes ParseExact throw, which ends
            // collection in GetInstallationCounters.
            var keyWithFirstDay = "1." + counterKey;
            return DateTime.ParseExact(keyWithFirstDay, "d.M.yyyy", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Get mapping of connter date and corresponding counters
        /// </summary>
        /// <returns></returns>
        private Dictionary<DateTime, InstallationCounters> GetInstallationCounters()
        {
            var installationId = OtlUserSettings.GetInstallationId();
            var installationCounters = new Dictionary<DateTime, InstallationCounters>();

            try
            {
                Hashtable counterDocuments = CountersManager.GetExistingCountersDocuments();
                if (counterDocuments.Count > 0)
                {
                    // Last day of the previous month: a counter month qualifies when its first day
                    // is earlier, which holds for the previous month and all older ones but never
                    // for the current month.
                    var lastDayInPreviousMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1).AddDays(-1);
                    foreach (string key in counterDocuments.Keys)
                    {
                        DateTime counterCreationDate = ParseCounterKey(key);

                        // if SendCountersForCurrentMonth is true,
                        // doesn't check CounterCreationDate  
                        if (SendCountersForCurrentMonth || lastDayInPreviousMonth > counterCreationDate)
                        {
                            var currentDoc = (CountersDocument)counterDocuments[key];
                            // Null or empty documents are skipped, so the send loop never deletes
                            // them.
                            if (currentDoc != null && currentDoc.Counters != null && currentDoc.Counters.Count > 0)
                            {
                                var installationCounter = MapCountersDocumentToInstallationCounter(installationId, currentDoc);
                                installationCounter.StartDate = counterCreationDate;
                                // EndDate is the month's last day clamped to today: a
                                // current-month document gets today, an older one its own month
                                // end.
                                var lastDayInCounterMonth = counterCreationDate.AddMonths(1).AddDays(-1);
                                installationCounter.EndDate = lastDayInCounterMonth < DateTime.Today ? lastDayInCounterMonth : DateTime.Today;
                                // Keyed by the first of the month, the same date
                                // RemoveInstallationCounter later uses to find the month to
                                // delete.
                                installationCounters.Add(counterCreationDate, installationCounter);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error("An exception occured while getting the counters", ex);
            }
            return installationCounters;
        }

        /// <summary>
        /// Map the data document to <see cref="InstallationCounters"/> used by clientmanager
        /// </summary>
        private static InstallationCounters MapCountersDocumentToInstallationCounter(Guid installationId, CountersDocument doc)
        {
            // These StartDate and EndDate defaults describe the current month up to today, but
            // GetInstallationCounters overwrites both right after the call.
            var installationCounter = new InstallationCounters
                                          {
                                              InstallationId = installationId,
                                              StartDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1),
                                              EndDate = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day)
                                          };

            // Copies only name, group and value of each stored counter into the client's Counter
            // type.
            Counter[] counters = (from c in doc.Counters
                                   select new Counter
                                                {
                                                    Name = c.Name, 
                                                    Group = c.Group, 
                                                    Value = c.Value
                                                }).ToArray();
            installationCounter.Counters = counters;
            return installationCounter;
        }

        private DateTime? GetLastSentDate()
        {
            try
            {
                var lastSentContent = ReadIsolatedStorageFileContent(AnaliticsDateFileName);
                if (string.IsNullOrEmpty(lastSentContent))
                {
                    return default(DateTime?);
                }

                // The stored text is UTC; AssumeUniversal makes the parse treat it so, and the
                // result comes back as local time, comparable with DateTime.Today.
                return DateTime.Parse(lastSentContent,
                                      CultureInfo.InvariantCulture,
                                      DateTimeStyles.AssumeUniversal);
            }
            catch (Exception ex)
            {
                // Read or parse errors are logged and treated as never sent.
                Logger.Error(ex);
            }
            return default(DateTime?);
        }

        private bool SetLastSentDateToNow()
        {
            try
            {
                WriteIsolatedStorageFileContent(AnaliticsDateFileName, DateTime.UtcNow.ToString(CultureInfo.InvariantCulture));
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            return false;
        }

        private string ReadIsolatedStorageFileContent(string fileName)
        {
            // Scoped by assembly and machine, so every user running this assembly on the machine
            // shares one timestamp file.
            var isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null);
            var files = isoStore.GetFileNames(fileName);

            // GetFileNames takes a search pattern, so an exact name match is checked; a missing
            // file yields null rather than an exception.
            if (fileName.Length == 0 || files.All(f => f != fileName))
            {
                return null;
            }

            using (var isoStream = new IsolatedStorageFileStream(fileName, FileMode.Open, FileAccess.Read, isoStore))
            using (var reader = new StreamReader(isoStream))
            {
                return reader.ReadToEnd();
            }
        }

        private void WriteIsolatedStorageFileContent(string fileName, string content)
        {
            var isoStore = IsolatedStorageFile.GetStore(IsolatedStorageScope.Assembly | IsolatedStorageScope.Machine, null, null);

            // FileMode.Create creates or truncates, so each write replaces the earlier timestamp.
            using (var isoStream = new IsolatedStorageFileStream(fileName, FileMode.Create, FileAccess.Write, isoStore))
            using (var writer = new StreamWriter(isoStream))
            {
                writer.Write(content);
            }
        }

        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }

    /// <summary>
    /// Carries the outcome of one send; Exception is null when the worker finished without an
    /// escaped exception.
    /// </summary>
    internal class SendAnalyticsEventArgs : EventArgs
    {
        public SendAnalyticsEventArgs()
        {
        }

        public SendAnalyticsEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; private set; }
    }
}
