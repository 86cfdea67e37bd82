// Stand-in for LicenseSpring.LicenseManager (LicenseSpring SDK): a licence server that always refuses.
// No licence is ever current, activation throws, the online check fails and product details cannot be fetched.
using System;

namespace LicenseSpring
{
    public class LicenseManager
    {
        private static readonly LicenseManager instance = new LicenseManager();
        private bool initialized;

        public static LicenseManager GetInstance()
        {
            return instance;
        }

        public bool IsInitialized()
        {
            return initialized;
        }

        /// <summary>
        /// In this stub the configuration is never read, so its keys, licence file path and
        /// hardware ID have no effect.
        /// </summary>
        public void Initialize(Configuration configuration)
        {
            initialized = true;
        }

        public ILicense CurrentLicense()
        {
            return null;
        }

        public bool IsOnline(bool throwExceptions)
        {
            return false;
        }

        public void ActivateLicense(LicenseID licenseID)
        {
            throw new LicenseActivationException("License activation refused: the license server is not available");
        }

        /// <summary>
        /// This stub deletes nothing, whereas the SDK's ClearLocalStorage removes the locally
        /// stored licence data.
        /// </summary>
        public void ClearLocalStorage()
        {
        }

        public ProductDetails GetProductDetails(bool includeLatestVersion, bool includeCustomFields)
        {
            throw new Exception("Product details unavailable: the license server is not available");
        }
    }

    public interface ILicense
    {
        bool IsSubscriptionGracePeriodStarted();
        DateTime ValidityWithGracePeriod();
        int DaysPassedSinceLastCheck();
        void Check();
        void LocalCheck();
        bool IsValid();
        void Deactivate(bool removeLocalData);
        DateTime ValidityPeriod();
        int DaysRemaining();
        string Type();
    }

    public class LicenseID
    {
        public static LicenseID FromKey(string key)
        {
            return new LicenseID();
        }
    }

    public class ProductDetails
    {
        public string ProductName { get; set; }
    }

    public class LicenseActivationException : Exception
    {
        public LicenseActivationException(string message) : base(message)
        {
        }
    }
}
