/*
 * Builds the web addresses the program uses as read-only static properties. Each one is recomputed
 * on every read, with nothing cached. Most links are OtlWebSite plus "/fwlink.aspx?linkid=N" and
 * differ only in the numeric id. Many also append "&ver=" with the version string of the assembly
 * that holds this class. OtlLicenseService and every fwlink address are built from OtlWebSite, so
 * changing that one base moves them all together. OtlDataService can instead take its address from
 * Utils, and OtlWebsiteSecure is a separate literal that nothing else uses.
 */
using System.Reflection;
using MelneRia;

namespace DataObjects.WebSite
{
    /// <summary>
    /// it holds all the online urls that we use in the code
    /// </summary>
    public static class KnownUrls
    {

        /// <summary>
        /// Base for every service and fwlink URL below. It has no trailing slash, so each caller
        /// appends a path that starts with "/".
        /// </summary>
        public static string OtlWebSite
        {
            get
            {
                return "http://www.product-site.example";
            }
        }

        /// <summary>
        /// a service that checks the product key
        /// </summary>
        public static string OtlLicenseService
        {
            get
            {
                return OtlWebSite + "/Service.asmx";
            }
        }

        public static string OtlDataService
        {
            get
            {
                // Utils is asked again on every read rather than once, so the address can differ
                // from one access to the next if Utils returns something different.
                string dataServiceUrl = Utils.GetOtlDataServiceUrl();
                // Only a result equal to string.Empty falls back to the fixed https address; a
                // non-empty result from Utils is returned unchanged.
                return (dataServiceUrl != string.Empty) ? dataServiceUrl : "https://data-service.example/otldsv1.svc";
            }
        }

        public static string OtlFwLinkSocialMedia
        {
            get
            {
                // Assembly.GetExecutingAssembly returns the assembly that contains KnownUrls, not
                // necessarily the program that was launched, so "ver" carries that assembly's
                // version; moving this class to another assembly changes the value sent. For
                // example, this property yields OtlWebSite + "/fwlink.aspx?linkid=1005&ver=" +
                // that version string, and the reflection call runs again on each read.
                return (OtlWebSite + "/fwlink.aspx?linkid=1005&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlDwlTutorial
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1006&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkTutorials
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1007&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkFaq
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1008&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkBug
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1009&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlPurchase
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1010&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkRegister
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1011&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        /// <summary>
        /// Register account webpage will open the "register" webpage
         /// </summary>
        public static string OtlRegister
        {
            get
            {
                // Builds exactly the same string as OtlFwLinkRegister, since both use linkid 1011,
                // so the two properties always return equal URLs.
                return (OtlWebSite + "/fwlink.aspx?linkid=1011&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkMainVideo
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1012&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        /// <summary>
        /// this online link will lead to a support page
        /// </summary>
        public static string OtlFeedbackAndSupport
        {
            get
            {
                // Unlike the versioned links, ids 1013 to 1018 and 1030 end right after the id and
                // send no "ver" parameter.
                return (OtlWebSite + "/fwlink.aspx?linkid=1013").ToString();
            }
        }

        public static string OtlRateApplication
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1014").ToString();
            }
        }

        public static string OtlShare
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1015").ToString();
            }
        }

        public static string OtlFwLinkGetMoreInfo
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1016").ToString();
            }
        }

        public static string OtlUpdateApplication
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1017").ToString();
            }
        }

        public static string OtlFwLinkDPIWarning
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1018").ToString();
            }
        }

        /// <summary>
        /// Download freeware webpage will direct user to download the freeware version of the product
        /// </summary>
        public static string OtlDownloadFreeEdition
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1019&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlManualActivation
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1020&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        /// <summary>
        /// the webpage will contain our video tutorials for the product
        /// </summary>
        public static string OtlFwLinkWebBasedTutorials
        {
            get
            {
                // Ids are not consecutive (1020 is followed by 1022), so a new link's id cannot be
                // inferred from its neighbours.
                return (OtlWebSite + "/fwlink.aspx?linkid=1022&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlNewRelease
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1023&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPreviewExpired
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1030").ToString();
            }
        }

        public static string OtlFwLinkDownloadFreePlusTemplates
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1031&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        /// <summary>
        /// The Play and PlayWhyUpgradeVideo properties from 1032 to 1047 all follow the versioned
        /// pattern and differ only in the literal id.
        /// </summary>
        public static string OtlFwLinkPlayWhyUpgradeVideoCustomDateFormats
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1032&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoConnectorLines
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1033&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoCustomCustomersLanguage
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1034&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoCustomTimelinePlacement
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1035&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoFitMoreTasks
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1036&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoPrebuiltTemplates
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1037&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoReorderTasks
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1038&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoShowDurationOnTasks
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1039&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoTextFonts
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1040&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayCreateMilestoneConnectors
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1041&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayUseTaskPane
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1042&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoCopyPaste
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1043&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayQuickStartTutorialVideo
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1044&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoPercentComplete
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1045&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideoShowHideMilestonesAndTasks
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1046&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayWhyUpgradeVideosNotes
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1047&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkPlayQuickStartTutorial
        {
            get
            {
                // Ids 1100 and 1150 to 1152 sit outside the 10xx run; each id is a fixed literal,
                // so renumbering a link means editing the matching property here.
                return (OtlWebSite + "/fwlink.aspx?linkid=1100&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkDownload2012Edition
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1150&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkUpgradeTo2013Edition
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1151&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlFwLinkUpgradeToNewVersion
        {
            get
            {
                return (OtlWebSite + "/fwlink.aspx?linkid=1152&ver=" + Assembly.GetExecutingAssembly().GetAssemblyVersionString()).ToString();
            }
        }

        public static string OtlWebsiteSecure
        {
            get
            {
                // Same host as OtlWebSite but over https; no other property builds on it, so every
                // link above stays on the http base.
                return "https://www.product-site.example";
            }
        }
    }
}
