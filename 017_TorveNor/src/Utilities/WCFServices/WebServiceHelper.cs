/*
 * At initialization, and only when the IgnoreAllCertificateErrors setting is on, adds a
 * process-wide ServicePointManager callback that accepts every server certificate and logs its
 * subject. When the setting is off, certificate validation is left unchanged.
 */
using TorveNor.ServiceLayer;
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Description;

namespace TorveNor.Utilities.WCFServices
{
    public class WebServiceHelper : IInitializable
    {
        private static Log LOG = new Log("Web Services Helper");

        static private void SetCertificatePolicy()
        {
            LOG.Info("IGNORING SECURITY WARNINGS ON CERTIFICATES.");
            // The handler is added with +=, so every call adds another one. Running Initialize
            // twice would log each certificate twice.
            ServicePointManager.ServerCertificateValidationCallback += ValidateRemoteCertificate;
            LOG.Info("DefaultLimit " + ServicePointManager.DefaultConnectionLimit.ToString());
        }

        internal static bool ValidateRemoteCertificate(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors error)
        {
            LOG.Info("Trusting X509Certificate '" + cert.Subject + "'");
            // Returns true whatever SslPolicyErrors value is passed in.
            return true;
        }

        public void Initialize()
        {
            if (TorveNor.ServiceLayer.Settings.GetSettings().IgnoreAllCertificateErrors)
            {
                SetCertificatePolicy();
            }
        }
    }
}
