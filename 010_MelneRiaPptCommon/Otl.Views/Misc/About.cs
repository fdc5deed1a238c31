using System;
using DataObjects.WebSite;
using Otl.Views.Common;

namespace Brabetro.Views.MISC
{
    /// <summary>
    /// The About box: edition, version and the machine's hardware id (for support).
    /// </summary>
    public class About : InfoWindow
    {
        public About()
            : base("About MelneRia", string.Empty, "OK", null)
        {
            Loaded += (sender, e) => Message.Text = string.Format("MelneRia {0}{1}Version {2}{1}Hardware ID: {3}{1}{1}{4}",
                IsPlusEdition ? "Plus" : "Free", Environment.NewLine, Version, HardwareId, KnownUrls.OtlWebSite);
        }

        public bool IsPlusEdition { get; set; }

        public string Version { get; set; }

        public string HardwareId { get; set; }
    }
}
