/*
 * Installs a TLS certificate check for the whole process when the module initializes. A
 * certificate with no policy errors passes. A certificate whose only problem is chain errors
 * passes when every chain status is NoError, or is an untrusted root on a certificate whose
 * subject equals its issuer. ServicePointManager.ServerCertificateValidationCallback is global, so
 * the check covers every HTTPS request made through ServicePointManager in the process, not only
 * Exchange calls.
 */
using TorveNor.ServiceLayer;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Decisions.Exchange
{
    public class Initializer : IInitializable
    {
        public void Initialize()
        {
            // The assignment replaces any callback set earlier rather than adding to it.
            ServicePointManager.ServerCertificateValidationCallback =
            new RemoteCertificateValidationCallback(CertificateValidationCallBack);
        }

        /// <summary>
        /// sslPolicyErrors is compared with == rather than tested as flags. A name mismatch, a
        /// missing certificate, or either of these combined with chain errors all return false.
        /// </summary>
        private static bool CertificateValidationCallBack(
          object sender,
          X509Certificate certificate,
          X509Chain chain,
          SslPolicyErrors sslPolicyErrors)
        {
            // If the certificate is a valid, signed certificate, return true.
            if (sslPolicyErrors == SslPolicyErrors.None)
            {
                return true;
            }

            // If there are errors in the certificate chain, look at each error to determthe cause.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                // A chain error with no chain data to inspect is rejected.
                if (chain != null && chain.ChainStatus != null)
                {
                    foreach (X509ChainStatus status in chain.ChainStatus)
                    {
                        // Subject equal to issuer is the self-signed test. An untrusted root is
                        // skipped only in that case, so the same status on a certificate issued by
                        // another authority falls through and is rejected.
                        if ((certificate.Subject == certificate.Issuer) &&
                           (status.Status == X509ChainStatusFlags.UntrustedRoot))
                        {
                            // Self-signed certificates with an untrusted root are valid. 
                            continue;
                        }
                        else
                        {
                            if (status.Status != X509ChainStatusFlags.NoError)
                            {
                                // If there are any other errors in the certificate chain, the certificate is invalid,
                                // so the method returns false.
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    return false;
                }

                // When processing reaches this line, the only errors in the certificate chain are 
                // untrusted root errors for self-signed certificates. These certificates are valid
                // for default Exchange server installations, so return true.
                return true;
            }
            else
            {
                // In all other cases, return false.
                return false;
            }
        }
    }
}
