/*
 * Asks a remote licensing service for a licence for this machine and turns the reply into a result
 * object. It can also tell that service to release a licence. Requests are built from the licence
 * server module settings and the machine info string, and posted as XML text. Web errors are
 * logged and give null. The result class sorts replies into an error, an in-progress request
 * marked by an "LR-" prefix, or a named XML reply.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using TorveNor.Design.Flow.CoreSteps.Http;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;

namespace TorveNor.Utilities.LicenseRequest
{
    class LicenseRequestHelper
    {
        //Prod BASE URL
        private static string baseUrl = "https://support.vendor.example/portal/Primary/";

        //logging
        private static Log LOG = new Log("License Request");

        /// <summary>
        /// Returns null when settings are missing or invalid, when the post returns an empty reply,
        /// or when a web error occurs. Only WebException is caught, so other exceptions, such as
        /// invalid XML in the reply, reach the caller.
        /// </summary>
        public static LicenseRequestResult GetAvailableLicenseForMachine()
        {
            string url = $"{baseUrl}/PostDataToFlow/Public%20Web%20Services/License%20Public%20Endpoints/Request%20License";

            var settings = ServiceLayer.ModuleSettingsAccessor<LicenseServerSettings>.GetSettings();
            if (settings == null)
            {
                LOG.Debug("Unable to load license server settings. They may need to be configured.");
                return null;
            }
            if (settings.AreSettingsValid() == false)
            {
                LOG.Debug(
                    "License server settings not configured correctly so no automatic license requests can be issued.");
                return null;
            }

            var customerName = settings.LicenseCompanyName;
            var customerEmail = settings.LicenseContactEmail;
            var customerPhone = settings.LicenseContactPhone;
            var customerId = settings.LicenseCompanyId;
            var isMultiTenantEnabled = TorveNor.ServiceLayer.Settings.GetSettings().IsMultiTenantServer;
            var licenseType = settings.LicenseType;
            // Multi-tenant is requested when either the licence settings ask for it or the server
            // itself is multi-tenant.
            var requestMultiTenant = settings.RequestMultiTenant || isMultiTenantEnabled;

            var machineKey = LicenseUtilities.GetMachineInfoString();
            
            //data format
            var parameters = 
                $"<LicenseRequestInput><LicenseType>{licenseType}</LicenseType>" +
                $"<RequestMultiTenant>{requestMultiTenant}</RequestMultiTenant>" + 
                $"<CustomerId>{customerId}</CustomerId>" +
                $"<CustomerPhoneNumber>{customerPhone}</CustomerPhoneNumber>" +
            $"<CustomerEmail>{customerEmail}</CustomerEmail>" +
            $"<CustomerName>{customerName}</CustomerName>" +
            $"<MachineKey>{machineKey}</MachineKey></LicenseRequestInput>";

            
            try
            {
                string result = HttpPost.POST(url, parameters, false);
                if (!string.IsNullOrEmpty(result))
                    return new LicenseRequestResult(result);
                
                LOG.Error("Failure processing new license request.");
            }
            catch (WebException e)
            {
                if (e.InnerException is SocketException)
                {
                    LOG.Error("Attempting to contact the licensing server failed. Please check your internet connection and firewall settings.");
                }
                else
                {
                    if (!(e.Response is null))
                    {
                        // The error response body is read and logged as the error text, while the
                        // full exception goes to the debug log.
                        using var err = new StreamReader(e.Response.GetResponseStream());
                        LOG.Debug(e.ToString());
                        LOG.Error(err.ReadToEnd());
                    }
                    else
                    {
                        LOG.Error("An error occurred while attempting to contact the license server.");
                        LOG.Error(e.Message);
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Any non-null result whose License flag is false releases the machine's licensed status.
        /// That includes error, "LR-" in-progress, pending and unrecognised replies, while a null
        /// result leaves the status alone.
        /// </summary>
        public static LicenseRequestResult CheckAvailableLicenseForMachine()
        {
            LicenseRequestResult result = GetAvailableLicenseForMachine();
            if (result != null)
            {
                if (!result.License)
                {
                    LogConstants.SYSTEM.Error("License Server revoked license for this machine.  Removing licensed status.");
                    LicensePolicyRegistry.GetLicensePolicy().ReleaseLicense();
                }
            }
            return result;
        }


        /// <summary>
        /// Fire-and-forget release: the reply is ignored and only web errors are logged. Unlike the
        /// request, it reads the company id from the settings instance without a null check.
        /// </summary>
        internal static void RevokeMachineLicense(string licenseId)
        {
            string url = $"{baseUrl}/PostDataToFlow/Public%20Web%20Services/License%20Public%20Endpoints/Release%20License";

            var customerId = ModuleSettingsAccessor<LicenseServerSettings>.Instance.LicenseCompanyId;
            string machineName = Environment.MachineName;


            //data format
            var parameters =$"<LicenseId>{licenseId}</LicenseId><MachineName>{machineName}</MachineName><CustomerId>{customerId}</CustomerId>";
            
            try
            {
                HttpPost.POST(url, parameters, false);
            }
            catch (WebException e)
            {
                if (e.Response != null)
                {
                    using var err = new StreamReader(e.Response.GetResponseStream());
                    LOG.Debug(e.ToString());
                    LOG.Error(err.ReadToEnd());
                }
                else
                {
                    LOG.Error(e.Message);
                }
            }
        }
    }

    /// <summary>
    /// Result of a licence request. License stays false unless a found or existing licence reply is
    /// parsed.
    /// </summary>
    class LicenseRequestResult
    {
        public string LicenseId { get; set; }
        public bool License { get; set; }
        public string StatusMessage { get; set; }
        public string StatusSubject { get; set; }
        public string EncodedLicenseData { get; set; }

        public LicenseRequestResult(string resultFromService)
        {
            // An empty reply or the word "error" in any case is treated as a failed call, not
            // parsed.
            if (string.IsNullOrEmpty(resultFromService) || resultFromService.Equals("error", StringComparison.OrdinalIgnoreCase))
            {
                this.StatusMessage = "Invalid Result from Licensing Service";
                this.StatusSubject = "Error Making Request";
                this.License = false;
                return;
            }
            // An "LR-" or "[LR-" prefix, in any case, means a request record already exists; the
            // reply itself becomes part of the subject, e.g. "LR-12 in progress".
            if (resultFromService.StartsWith("LR-", StringComparison.OrdinalIgnoreCase)
                || resultFromService.StartsWith("[LR-", StringComparison.OrdinalIgnoreCase))
            {
                StatusMessage = "License request was started or was already in progress.  Contact support for more information.";
                StatusSubject = resultFromService + " in progress";
                License = false;
                return;
            }

            // Anything else must be XML; LoadXml throws on malformed text. The first child names
            // the reply kind, and the child elements it reads must be present.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(resultFromService);
            XmlNode secondNode = doc.FirstChild;
            switch (secondNode.Name)
            {
                case "LicenseNotFound":
                    License = false;
                    StatusMessage = $"Request Created: {secondNode.SelectSingleNode("Status").InnerText}";
                    StatusSubject = secondNode.SelectSingleNode("Subject").InnerText;
                    break;
                // Only the found and existing-licence cases carry the encoded licence data (taken
                // from Subject) and a licence id.
                case "LicenseFound":
                    License = true;
                    StatusMessage = "License Claimed";
                    StatusSubject = "Found";
                    EncodedLicenseData = secondNode.SelectSingleNode("Subject").InnerText;
                    LicenseId = secondNode.SelectSingleNode("LicenseId").InnerText;
                    break;
                case "ExistingLicenseFound":
                    License = true;
                    StatusMessage = secondNode.SelectSingleNode("Status").InnerText;
                    EncodedLicenseData = secondNode.SelectSingleNode("Subject").InnerText;
                    LicenseId = secondNode.SelectSingleNode("LicenseId").InnerText;
                    break;
                case "CustomerAccountError":
                    License = false;
                    StatusMessage = $"{secondNode.SelectSingleNode("Status").InnerText} support request created.  Please check your email for updates.";
                    StatusSubject = "Customer Account Request";
                    break;
                case "LicenseRequestPending":
                    License = false;
                    StatusMessage = secondNode.SelectSingleNode("Status").InnerText;
                    StatusSubject = secondNode.SelectSingleNode("Subject").InnerText;
                    break;

                case "flowTrackingId":
                    License = false;
                    StatusMessage = "Please contact support for more information.";
                    StatusSubject = "License Request is being Reviewed.";
                    break;

                // Unknown reply kinds keep License false and show the raw reply as the message.
                default:
                    this.StatusMessage = resultFromService;
                    break;
            }

        }

        public override string ToString()
        {
            return StatusMessage;
        }
    }
}
