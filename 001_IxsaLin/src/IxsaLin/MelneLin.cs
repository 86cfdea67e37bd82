/*
 * Wraps the LicenseSpring LicenseManager singleton to set it up with a per-device hardware ID,
 * then check, activate, deactivate and describe the current license. No method keeps its own
 * reference to the manager; each one fetches the shared instance through GetInstance.
 * InitializeLicenseSpring therefore has to run before the others. Results come back as strings,
 * where an empty string means initialization succeeded, or as a LICENSESPRING_CHECK value through
 * an out parameter. Most methods catch exceptions and return their message text.
 */
using System;
using LicenseSpring;
using Plugin.DeviceInfo;

namespace IxsaLin
{
    /// <summary>
    /// LicenseSpring wrapper
    /// </summary>
    public class MelneLin
    {
        //-----------------------------------------------------------------------------+
        // ENUMERATORS
        //-----------------------------------------------------------------------------+
        #region << ENUM >>

        public enum LICENSESPRING_CHECK
        {
            LICENSE_NOT_FOUND,
            LICENSE_VALID,
            LICENSE_EXPIRED,
            LICENSE_NOT_ACTIVE,
            LICENSE_PAST7DAYSCHECK,
            LICENSE_OFFLINE,
            LICENSE_INGRACEPERIOD,
            LICENSE_UNKNOWNERROR,
        }

        #endregion

        /// <summary>
        /// If more days than this have passed since the last check, IsLicenseActive fails with
        /// LICENSE_PAST7DAYSCHECK.
        /// </summary>
        private int allowedPeriodWithoutCheck = 7;  //7 days
        /// <summary>
        /// Once the days since the last check reach this value, IsLicenseActive runs an online
        /// Check instead of a LocalCheck.
        /// </summary>
        private int allowedCheckInterval = 1;       //1 day

        // ------------------------------------------------------------------------+
        /// <summary>
        /// Get Device UUID
        /// </summary>
        /// <returns>Device Unique Identifier</returns>
        public string GetDeviceID()
        {
            // This ID can be null or empty, so InitializeLicenseSpring falls back to the hardware
            // ID passed in by its caller.
            return CrossDeviceInfo.Current.Id;
        }

        // ------------------------------------------------------------------------+
        /// <summary>
        /// Initialize the license manager, using the device ID as hardware ID when available
        /// </summary>
        /// <param name="sHardwareID">Fallback hardware ID</param>
        /// <returns>String error code</returns>
        public string InitializeLicenseSpring(string sHardwareID)
        {
            try
            {
                var licenseManager = LicenseManager.GetInstance();
                if (licenseManager == null)
                    return "License Manager Fail";

                // A manager that is already initialized is left unchanged, so a later call's
                // hardware ID has no effect.
                if (licenseManager.IsInitialized())
                    return "";

                string sDeviceId = GetDeviceID();

                // LSConfig sets HardwareID to an empty string, and the branch below always
                // replaces it.
                Configuration configuration = LSConfig.CreateConfiguration();
                if (!string.IsNullOrEmpty(sDeviceId))
                    configuration.ExtendedOptions.HardwareID = sDeviceId;
                else
                    configuration.ExtendedOptions.HardwareID = sHardwareID;

                licenseManager.Initialize(configuration);
                return "";
            }
            catch (Exception ex)
            {
                // The exception message is returned as the error code, which the caller can tell
                // apart from the empty success string.
                return ex.Message;
            }
        }

        // ------------------------------------------------------------------------+
        private int IsInGracePeriod()
        {
            // Returns the hours left in the subscription grace period, rounded down. A remainder
            // under one hour counts as 1. It returns 0 when the manager is not initialized, there
            // is no license, the grace period has not started, or it has already ended.
            var licenseManager = LicenseManager.GetInstance();
            if (!licenseManager.IsInitialized())
                return 0;

            var license = licenseManager.CurrentLicense();
            if (license == null)
                return 0;

            if (license.IsSubscriptionGracePeriodStarted())
            {
                var enddate = license.ValidityWithGracePeriod();
                var startdate = DateTime.Now;

                if (enddate > startdate)
                {
                    var delta = (enddate - startdate);
                    // For example, 30 minutes left returns 1, because truncating would give 0 even
                    // though the grace period is still running.
                    if (delta.TotalSeconds > 0 && delta.TotalSeconds < 60 * 60)
                        return 1;

                    // The cast truncates, so 1.5 hours gives 1 and 25 hours 10 minutes gives 25.
                    return (int)delta.TotalHours;
                }
            }

            return 0;
        }

        // ------------------------------------------------------------------------+
        /// <summary>
        /// Checks if the license is valid.
        /// </summary>
        /// <returns>If the license is currently active.</returns>
        public bool IsLicenseActive(out LICENSESPRING_CHECK licenseEnum)
        {
            try
            {
                var licenseManager = LicenseManager.GetInstance();
                if (!licenseManager.IsInitialized())
                {
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_UNKNOWNERROR;
                    return false;
                }

                if (!licenseManager.IsOnline(false))
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_OFFLINE;

                var license = licenseManager.CurrentLicense();
                if (license == null)
                {
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_NOT_FOUND;
                    return false;
                }

                // With the interval of 1, a license last checked 1 day ago gets an online Check,
                // while one checked 0 days ago only gets a LocalCheck.
                if (license.DaysPassedSinceLastCheck() >= allowedCheckInterval)
                    license.Check();
                else
                    license.LocalCheck();

                // This is read after the check step. With the default of 7, a count of 8 or more
                // days fails here, while exactly 7 still passes.
                if (license.DaysPassedSinceLastCheck() > allowedPeriodWithoutCheck)
                {
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_PAST7DAYSCHECK;
                    return false;
                }

                // Any license that passes the age test but is not valid is reported as
                // LICENSE_UNKNOWNERROR.
                if (license.IsValid())
                {
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_VALID;
                    return true;
                }
                else
                {
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_UNKNOWNERROR;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // The match is done on the exception text, lowercased first, so "Not Active" in
                // any casing gives LICENSE_NOT_ACTIVE. Every other exception gives
                // LICENSE_UNKNOWNERROR.
                if (ex.Message.ToLower().Contains("not active"))
                {
                    licenseEnum = LICENSESPRING_CHECK.LICENSE_NOT_ACTIVE;
                    return false;
                }

                licenseEnum = LICENSESPRING_CHECK.LICENSE_UNKNOWNERROR;
                return false;
            }
        }

        // ------------------------------------------------------------------------+
        /// <summary>
        /// Activate license.
        /// </summary>
        /// <param name="Key">might be empty</param>
        /// <returns>String error code</returns>
        public string ActivateLicense(string Key)
        {
            try
            {
                var licenseManager = LicenseManager.GetInstance();
                if (licenseManager == null)
                    return "License Manager Fail";

                // With a null or empty key, activation is skipped and the result reflects only the
                // license already held by the manager.
                if (Key != null && Key.Length > 0)
                    licenseManager.ActivateLicense(LicenseID.FromKey(Key));

                var license = licenseManager.CurrentLicense();
                // Success is judged by whether the current license is valid after activation, not
                // by the activation call returning.
                if (license != null && license.IsValid())
                    return "Successful Activation";
                else
                    return "Unsuccessful Activation";
            }
            catch (LicenseActivationException ex)
            {
                // Only activation exceptions are turned into messages here; any other exception
                // reaches the caller.
                return ex.Message;
            }
        }

        // ------------------------------------------------------------------------+
        /// <summary>
        /// De-Activate license.
        /// </summary>
        /// <param name="Key">might be empty</param>
        /// <returns>String error code</returns>
        public string DeActivateLicense(string Key)
        {
            try
            {
                var licenseManager = LicenseManager.GetInstance();
                if (licenseManager == null)
                    return "License Manager Fail";

                var license = licenseManager.CurrentLicense();
                if (license != null)
                {
                    // The license is deactivated on the server side first, then local storage is
                    // cleared so that no cached license remains on the device.
                    license.Deactivate(false);
                    licenseManager.ClearLocalStorage();
                }

                if (license == null)
                    return "No License Found to Deactivate";

                // Deactivation counts as successful only when the same license object now reports
                // itself as not valid.
                if (license != null && !license.IsValid())
                    return "Successful Deactivation";
                else
                    return "Unsuccessful Deactivation";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }

        // ------------------------------------------------------------------------+
        /// <summary>
        /// Get Product(Expiry date, etc)Details
        /// </summary>
        /// <returns>String error code</returns>
        public string GetProductDetails()
        {
            try
            {
                // GetProductDetails is called on the concrete LicenseManager type, which is why
                // the cast is needed.
                var licenseManager = (LicenseManager)LicenseManager.GetInstance();
                if (licenseManager == null)
                    return "License Manager Get Product Information Fail";

                ProductDetails productDetails = licenseManager.GetProductDetails(false, false);
                var license = licenseManager.CurrentLicense();

                // The result is a multi-line text block combining the license's validity period,
                // remaining days and type with the product name.
                if (license != null)
                    return "\n" + "Expration Date: " + license.ValidityPeriod() + "\n" + "Days Remaining: " + license.DaysRemaining() + "\n" + "Product Name: " + productDetails.ProductName + "\n" + "License Type: " + license.Type() + "\n" + "\n";

                // This is reached when no license is present, even though product details were
                // already fetched.
                return "License Manager Date Information Fail";
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    };
};
