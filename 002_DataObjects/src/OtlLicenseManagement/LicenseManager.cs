/*
 * Decides the licence state from the licence file and activates new keys. Each query builds a
 * fresh CryptoLicense on the licence file path and service URL (CreateLicense), loads it
 * (LoadLicense) and reads its Status and feature numbers. Every call therefore rereads the file,
 * and no state is kept between calls. DoActivate is the only writer: it saves a licence only after
 * the service activated it and it validates, and later queries then see that licence.
 */
using System;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using DataObjects.WebSite;
using log4net;
using LogicNP.CryptoLicensing;
using MelneRia;

namespace OtlLicenseManagement
{
    public enum ActivationStatus
    {
        /// <summary>
        /// Valid below is another name for this same value, so a comparison against either name
        /// matches.
        /// </summary>
        ActivationOK,
        ActivationError,
        ActivationKeyInvalid,
        Valid = ActivationOK
    }

    /// <summary>The licence's registration state (GetLicenseStatus) and its feature check (CheckLicenseFeatures).</summary>
    public enum OtlLicenseStatus
    {
        NotActivated,
        CurrentlyRegisteredToTrial,
        TrialExpired,
        CurrentlyRegisteredToPro,
        CurrentlyRegisteredToFree,
        ContainsCurrentFeatures,
        ContainsOldFeatures,
        ContainsNoFeatures
    }

    /// <summary>
    /// Reads the licence file (Utils.GetLicenseFilePath) through CryptoLicense and activates keys through its
    /// licence service. Only a licence that CryptoLicense validates counts: anything else is not activated.
    /// </summary>
    public static class LicenseManager
    {
        public static ILog Logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string ValidationKey = "YOUR_LICENSE_VALIDATION_KEY";

        // Licence features: current licences carry Plus and/or Trial; licences of older versions carry OldEdition.
        private const int OldEditionFeature = 1;
        private const int PlusFeature = 2;
        private const int TrialFeature = 3;

        /// <summary>
        /// True for a running trial and for an expired one.
        /// </summary>
        public static bool IsLicenseTrial
        {
            get
            {
                var status = GetLicenseStatus();
                return status == OtlLicenseStatus.CurrentlyRegisteredToTrial || status == OtlLicenseStatus.TrialExpired;
            }
        }

        /// <summary>
        /// Returns ActivationKeyInvalid when the cleaned key is empty or the activated licence does
        /// not validate, ActivationError when service activation fails, and ActivationOK after
        /// saving; errorInfo carries the reason on each failure.
        /// </summary>
        public static ActivationStatus DoActivate(string licenseKey, ref string errorInfo)
        {
            // A null key counts as empty, and an empty key never reaches the licence service.
            string code = Utils.RemoveNonBase64Chars(licenseKey ?? string.Empty);
            if (code.Length == 0)
            {
                errorInfo = "The key holds no licence code.";
                return ActivationStatus.ActivationKeyInvalid;
            }

            CryptoLicense lic = CreateLicense();
            lic.LicenseCode = code;
            if (!lic.Activate(out errorInfo))
            {
                Logger.Error("Activation failed: " + errorInfo);
                return ActivationStatus.ActivationError;
            }

            // Activation can succeed yet give a licence that does not validate; that case is
            // reported as invalid and Save is never reached.
            if (lic.Status != LicenseStatus.Valid)
            {
                errorInfo = "The activated licence does not validate: " + lic.Status;
                return ActivationStatus.ActivationKeyInvalid;
            }

            lic.Save();
            return ActivationStatus.ActivationOK;
        }

        /// <summary>
        /// Looks only at features, not at Status. Plus or Trial wins over OldEdition: features 1
        /// and 2 give ContainsCurrentFeatures, feature 1 alone gives ContainsOldFeatures.
        /// </summary>
        public static OtlLicenseStatus CheckLicenseFeatures(CryptoLicense lic)
        {
            if (lic.IsFeaturePresent(PlusFeature) || lic.IsFeaturePresent(TrialFeature))
            {
                return OtlLicenseStatus.ContainsCurrentFeatures;
            }
            return lic.IsFeaturePresent(OldEditionFeature) ? OtlLicenseStatus.ContainsOldFeatures : OtlLicenseStatus.ContainsNoFeatures;
        }

        public static OtlLicenseStatus GetLicenseStatus()
        {
            CryptoLicense lic = LoadLicense();
            switch (lic.Status)
            {
                // Trial is tested before Plus, so a valid licence with both counts as a trial; a
                // valid licence with neither, such as one with only OldEdition, counts as Free.
                case LicenseStatus.Valid:
                    if (lic.IsFeaturePresent(TrialFeature))
                    {
                        return OtlLicenseStatus.CurrentlyRegisteredToTrial;
                    }
                    return lic.IsFeaturePresent(PlusFeature) ? OtlLicenseStatus.CurrentlyRegisteredToPro : OtlLicenseStatus.CurrentlyRegisteredToFree;
                // An exceeded usage-day limit counts as an expired trial whatever its features;
                // any other non-valid status means not activated.
                case LicenseStatus.UniqueUsageDaysExceeded:
                    return OtlLicenseStatus.TrialExpired;
                default:
                    return OtlLicenseStatus.NotActivated;
            }
        }

        public static bool IsActivated()
        {
            return LoadLicense().Status == LicenseStatus.Valid;
        }

        public static bool IsPlusEdition()
        {
            return HasValidFeature(PlusFeature);
        }

        public static bool IsTrialVersion()
        {
            return HasValidFeature(TrialFeature);
        }

        /// <summary>
        /// Each of the two checks reloads the licence file; Trial without Plus still reads Free.
        /// </summary>
        public static string GetEdition()
        {
            return IsPlusEdition() ? (IsTrialVersion() ? "Plus Trial" : "Plus") : "Free";
        }

        /// <summary>This machine's id, as the vendor's support asks for it.</summary>
        public static string GetHardwareId()
        {
            // Hashes the machine name with SHA-1 and keeps the first 8 of its 20 bytes as 16 hex
            // digits without dashes, so one machine name always gives one id.
            using (var sha = SHA1.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName));
                return BitConverter.ToString(hash, 0, 8).Replace("-", string.Empty);
            }
        }

        private static bool HasValidFeature(int feature)
        {
            CryptoLicense lic = LoadLicense();
            return lic.Status == LicenseStatus.Valid && lic.IsFeaturePresent(feature);
        }

        private static CryptoLicense LoadLicense()
        {
            CryptoLicense lic = CreateLicense();
            lic.Load();
            return lic;
        }

        private static CryptoLicense CreateLicense()
        {
            return new CryptoLicense(LicenseStorageMode.ToFile, Utils.GetLicenseFilePath(), ValidationKey)
            {
                LicenseServiceURL = KnownUrls.OtlLicenseService
            };
        }
    }
}
