/*
 * Data types sent to an analytics data service, and a sender that posts any object as JSON to the
 * service URL followed by the object's runtime type name. Add logs any exception from the upload
 * and returns false instead of throwing.
 */
namespace Otl.Analytics.Client.Analytics.Services
{
    using System;

    /// <summary>An application event (first run, first timeline, ...) of an installation.</summary>
    public class ApplicationEvent
    {
        public DateTime Date { get; set; }
        public Guid InstallationId { get; set; }
        public string Name { get; set; }
        public string ProductVersion { get; set; }
        public string ActivationTrigger { get; set; }
        public string AdditionalInfo { get; set; }
    }

    /// <summary>The usage counters of an installation for a period.</summary>
    public class InstallationCounters
    {
        public Guid InstallationId { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        /// <summary>
        /// Holds all the named counters for the period from StartDate to EndDate.
        /// </summary>
        public Counter[] Counters { get; set; }
    }

    public class Counter
    {
        public string Name { get; set; }
        public string Group { get; set; }
        public int Value { get; set; }
    }

    /// <summary>The duration of an operation, in milliseconds.</summary>
    public class PerformanceCounter
    {
        public Guid InstallationId { get; set; }
        public string Name { get; set; }
        public string GroupName { get; set; }
        public decimal Value { get; set; }
    }
}

namespace Otl.Analytics.Client
{
    using System;
    using System.Net;
    using System.Reflection;
    using DataObjects.WebSite;
    using log4net;
    using Newtonsoft.Json;

    // Sends usage data (the types above) to KnownUrls.OtlDataService; Add tells whether it was accepted.
    public class ClientCounterManager
    {
        private static readonly ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public bool Add(object data)
        {
            // The runtime type name picks the endpoint: an ApplicationEvent posts to
            // ".../ApplicationEvent". Null data throws here, outside the try, instead of returning
            // false.
            var kind = data.GetType().Name;
            try
            {
                using (var client = new WebClient())
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    // UploadString sends a POST by default; the Content-Type header set above
                    // marks the body as JSON.
                    client.UploadString(KnownUrls.OtlDataService + "/" + kind, JsonConvert.SerializeObject(data));
                }
                // Returns true once the upload completes without an exception; the response body
                // is ignored.
                return true;
            }
            catch (Exception ex)
            {
                Logger.Error("Cannot send " + kind + " to the data service", ex);
                return false;
            }
        }
    }
}
