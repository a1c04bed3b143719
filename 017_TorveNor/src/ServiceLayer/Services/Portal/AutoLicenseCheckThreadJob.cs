/*
 * Runs a daily license check. Initialize queues the first run one day out, and each Run queues the
 * next one in its finally block, so the cycle continues even when a step throws. Run first tries a
 * live check for this machine. Then, if the stored LicenseServerSettings allow requests, it asks
 * for a new license when the current one expires within 45 days or its product family does not fit
 * the configured server type. GetAndInstallLicense makes the request and stores any returned key.
 * The static askedForLicense flag is shared with the settings page, which reads it to decide
 * whether to offer a forced request.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.LicenseRequest;
using TorveNor.ServiceLayer.Services.Notifications;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.ServiceLayer.Services.Portal
{
    [Writable]
    public class AutoLicenseCheckThreadJob : IThreadJob, IInitializable
    {
        private static Log LOG = new Log("Licensing");

        //
        // IThreadJob Interface Implementation
        //
        #region IThreadJob interface

        public string Id { get { return "Check License Job"; } }

        /// <summary>
        /// The two try blocks are independent, so a failed live check only logs a warning and the
        /// settings-driven check still runs.
        /// </summary>
        public void Run()
        {
            try
            {
                // Local live checking
                LicenseRequestHelper.CheckAvailableLicenseForMachine();
            }
            catch
            {
                // silent failure... we will fall back to manual checks.
                LOG.Warn("Live License Check could not be run. License must be requested manually.");
            }
            // This block has no catch, so an exception from the settings lookup or a request
            // reaches the caller, but only after the finally block has queued the next run.
            try
            {
                LicenseServerSettings settings = ModuleSettingsAccessor<LicenseServerSettings>.GetSettings();
                if (settings != null && settings.RequestLicense)
                {
                    // Expiry is tested first, so a license that is both near expiry and of the
                    // wrong family is logged under the expiry message.
                    if (LicenseExpiredOrAboutTo())
                    {
                        LOG.Warn("License is expiring in the next 14 days, checking for a new license available.");
                        CheckForNewLicense();
                    }
                    else if (!IsLicenseMatch(settings.LicenseType))
                    {
                        LOG.Warn("Current license type does not match settings, checking for a new license available");
                        CheckForNewLicense();
                    }
                    else
                    {
                        LOG.Warn("License is not nearing expiration so there is no need to request new license.");
                    }
                }
            }
            finally
            {
                // Always loop this job again to check in one day.
                ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(1), this);
            }
        }

        /// <summary>
        /// Returns true when the current policy's expiration date falls before 45 days from now.
        /// For example, a license expiring in 30 days gives true and one expiring in 60 days gives
        /// false.
        /// </summary>
        public static bool LicenseExpiredOrAboutTo()
        {
            /*
             * Make sure our local license would not expire in the next 45 days.
             * This check assumes that the live license checking in the previous step has already applied
             * any license it got RIGHT then.  This function will also tell you if the demo license is expired.
             */

            DateTime? expirationDate = LicensePolicyRegistry.GetLicensePolicy()
                                                                .GetExpirationDate();

            // A null expiration date counts as not expiring, so this test alone never triggers a
            // renewal for it.
            return expirationDate != null ? expirationDate < DateUtilities.FastNow()
                                                                         .AddDays(45) : false;
        }

        /// <summary>
        /// Maps the configured server type to the product family the installed license must have.
        /// Both Enterprise types need Enterprise, Repository shares StandardProduction, and
        /// DisasterRecovery shares NonProduction with StandardNonProduction. Any other value
        /// returns false, which Run treats as a mismatch.
        /// </summary>
        public static bool IsLicenseMatch(LicenseServerType requestedLicenseType)
        {
            ProductFamily currentFamily = LicensePolicyRegistry.GetLicensePolicy()
                                                                .GetProductFamily();

            switch (requestedLicenseType)
            {
                case LicenseServerType.EnterpriseProduction:
                    return currentFamily == ProductFamily.Enterprise;
                case LicenseServerType.EnterpriseNonProduction:
                    return currentFamily == ProductFamily.Enterprise;
                case LicenseServerType.StandardProduction:
                    return currentFamily == ProductFamily.StandardProduction;
                case LicenseServerType.StandardNonProduction:
                    return currentFamily == ProductFamily.NonProduction;
                case LicenseServerType.Repository:
                    return currentFamily == ProductFamily.StandardProduction;
                case LicenseServerType.DisasterRecovery:
                    return currentFamily == ProductFamily.NonProduction;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Tries one request and install. If that reports no license, RequestLicense(true) follows:
        /// while askedForLicense is still false, it sets the flag and calls GetAndInstallLicense
        /// again; once the flag is true, only the skip notice is sent.
        /// </summary>
        private static void CheckForNewLicense()
        {
            // get a new license
            if (!GetAndInstallLicense())
            {
                // no license, sent request
                RequestLicense(true);
            }
        }

        /// <summary>
        /// Process-wide flag set by the first RequestLicense call that goes ahead. No code here
        /// resets it to false.
        /// </summary>
        internal static bool askedForLicense = false;
        /// <summary>
        /// With respectAlreadyAsked false the request always goes ahead; with true it goes ahead
        /// only while askedForLicense is false. The starting notification is sent in both cases,
        /// before that decision.
        /// </summary>
        public static void RequestLicense(bool respectAlreadyAsked = false)
        {
            // always show the message
            SendLicenseNotification("Starting License Check", "A license request is being made now.");

            // ask one time
            if (!askedForLicense || !respectAlreadyAsked)
            {
                askedForLicense = true;
                GetAndInstallLicense();
            }
            else
            {
                SendLicenseNotification("Skipping License Check", "A license request is already pending.");
            }
        }

        /// <summary>
        /// Returns the server's License flag, not whether a key was installed. A duplicate key that
        /// is not reinstalled can therefore still return true and stop CheckForNewLicense from
        /// making a second request.
        /// </summary>
        private static bool GetAndInstallLicense()
        {
            // get our settings
            LicenseServerSettings settings = ModuleSettingsAccessor<LicenseServerSettings>.GetSettings();
            // Returns false without contacting the license server when settings are absent,
            // requests are disabled, or a required field is blank as judged by AreSettingsValid.
            if (settings == null || !settings.RequestLicense)
            {
                LOG.Debug("License server settings not configured so no automatic license requests can be issued.");
                return false;
            }

            if (!settings.AreSettingsValid())
            {
                LOG.Debug("License server settings not configured correctly so no automatic license requests can be issued.");
                return false;
            }

            // do a license request
            LOG.Warn("A license request is being issued from this server.");
            LicenseRequestResult result = LicenseRequestHelper.GetAvailableLicenseForMachine();
            LOG.Warn("Result data from server is being processed: {0}", result);
            // A response counts as carrying a license only when it exists and has non-empty
            // encoded data. Anything else, including a status message with no data, goes to
            // SendNonLicenseNotification.
            if (result != null && !string.IsNullOrEmpty(result.EncodedLicenseData)) // check for expected response
            {
                // great, got our license
                LOG.Warn("Result includes a license and now must be installed");
                if (InstallNewEncodedLicenseDataToDatabase(result))
                {
                    SendLicenseNotification("License Received and Installed", "Your server is now fully licensed and should be restarted.");
                }
                else
                {
                    // InstallNewEncodedLicenseDataToDatabase returns false only when a key with
                    // the same id is already stored, so this branch reports a duplicate.
                    SendLicenseNotification("License Already Installed", "License found is already installed.  Please contact support for more help.");
                }
            }
            else // invalid results from the server
            {
                LOG.Warn("Send Notification to User about License Response");
                // send notification about result
                SendNonLicenseNotification(result);
            }
            // return result status
            return (result != null && result.License);
        }

        /// <summary>
        /// Decodes the Base64 data and refuses it when any stored key has the same id, compared
        /// case-insensitively; otherwise it stores one new key and returns true.
        /// Convert.FromBase64String throws FormatException on malformed data before anything is
        /// stored.
        /// </summary>
        private static bool InstallNewEncodedLicenseDataToDatabase(LicenseRequestResult result)
        {
            ORM<LicenseKey> keyOrm = new ORM<LicenseKey>();

            // install it
            byte[] decodedKeyData = Convert.FromBase64String(result.EncodedLicenseData);

            LicenseKey[] currentKeys = keyOrm.Fetch(false, false);
            if (currentKeys != null)
            {
                LOG.Warn("Checking if license key already exists.");
                if (currentKeys.FirstOrDefault(lic => lic.keyId.Equals(result.LicenseId, StringComparison.OrdinalIgnoreCase)) != null)
                {
                    LOG.Warn("This license already exists on server, not installing it.");
                    return false;
                }
            }

            var keyArray = new[] { new LicenseKey() { keyData = decodedKeyData, keyId = result.LicenseId } };
            LOG.Warn("Storing new license data into database and then waiting for a restart.");

            keyOrm.Store(keyArray);
            return true;
        }

        #endregion

        /// <summary>
        /// Called only when the server gave no usable license data. Without a current user context
        /// nothing is shown to anyone; only a generic warning is logged.
        /// </summary>
        private static void SendNonLicenseNotification(LicenseRequestResult result)
        {
            if (UserContextHolder.GetCurrent() != null)
            {
                // A null result gets a generic error message. Otherwise the server's own status
                // subject and message are joined with an HTML line break.
                if (result == null)
                {
                    // no data returned
                    NotificationService.Instance
                                       .SendPopupNotificationToAccount(UserContextHolder.GetCurrent(),
                                                                       UserContextHolder.GetCurrent()
                                                                                          .GetAccount()
                                                                                          .AccountID, UserIdentifierType.AccountID,
                                                                       new NotificationMessage("Error from License Server",
                                                                                               "The license server could not be contacted or it returned an unexpected result, please contact support."));
                }
                else
                {
                    NotificationService.Instance
                                       .SendPopupNotificationToAccount(UserContextHolder.GetCurrent(),
                                                                       UserContextHolder.GetCurrent()
                                                                                          .GetAccount()
                                                                                          .AccountID, UserIdentifierType.AccountID,
                                                                       new NotificationMessage("Response from License Server", string.Format("{0}<br/>{1}", result.StatusSubject, result.StatusMessage)));
                }
            }
            else
            {
                LOG.Warn("License cannot be found, but no user context to notify.");
            }
        }

        /// <summary>
        /// Sends a popup to the current user's account. When there is no user context, only the
        /// message body is logged and the subject is dropped.
        /// </summary>
        private static void SendLicenseNotification(string subject, string message)
        {
            if (UserContextHolder.GetCurrent() != null)
            {
                NotificationService.Instance
                                   .SendPopupNotificationToAccount(UserContextHolder.GetCurrent(),
                                                                   UserContextHolder.GetCurrent()
                                                                                      .GetAccount()
                                                                                      .AccountID, UserIdentifierType.AccountID,
                                                                   new NotificationMessage(subject, message));
            }
            else
            {
                LOG.Warn(message);
            }
        }

        // Make sure we run the job to monitor licensing
        public void Initialize()
        {
            // The first check runs one day after initialization, not at once; every later run is
            // queued by Run itself.
            ThreadJobService.AddToQueue(DateUtilities.Now().AddDays(1), this);
        }
    }
}
