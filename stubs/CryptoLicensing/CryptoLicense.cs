// Stand-in for LogicNP.CryptoLicensing: the members PptLauncher and OtlLicenseManagement.LicenseManager call.
// It holds no validation key, so it checks no signature: no licence code ever loads as Valid, and its
// licence service always refuses an activation (no network call is made).
using System.IO;

namespace LogicNP.CryptoLicensing
{
    public enum LicenseStorageMode
    {
        ToFile
    }

    public enum LicenseStatus
    {
        Valid,
        NotValidated,
        InvalidSignature,
        UniqueUsageDaysExceeded
    }

    public class CryptoLicense
    {
        private readonly string _path;

        /// <summary>
        /// storageMode and validationKey are ignored in this stub, whereas the library's class uses
        /// the key to check a licence's signature.
        /// </summary>
        public CryptoLicense(LicenseStorageMode storageMode, string path, string validationKey)
        {
            _path = path;
        }

        public string LicenseServiceURL { get; set; }

        public string LicenseCode { get; set; }

        // NotValidated without a licence code; any code fails the signature check here.
        public LicenseStatus Status => string.IsNullOrEmpty(LicenseCode) ? LicenseStatus.NotValidated : LicenseStatus.InvalidSignature;

        // Reads the licence code from the licence file; false when there is none.
        public bool Load()
        {
            LicenseCode = File.Exists(_path) ? File.ReadAllText(_path) : null;
            return LicenseCode != null;
        }

        public void Save()
        {
            File.WriteAllText(_path, LicenseCode);
        }

        // Features are read from a validated licence only, and none validates here.
        public bool IsFeaturePresent(int feature) => false;

        // Asks the licence service to activate LicenseCode: the stand-in service always refuses.
        public bool Activate(out string error)
        {
            error = "The licence service at " + LicenseServiceURL + " refused the activation.";
            return false;
        }
    }
}
