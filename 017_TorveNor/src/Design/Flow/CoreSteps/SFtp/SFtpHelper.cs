using Rebex.Net;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    /// <summary>
    /// Opens, logs into and closes the SFTP sessions used by the SFTP steps.
    /// </summary>
    public static class SFtpHelper
    {
        private static readonly Log log = new Log("FlowStep");

        /// <summary>
        /// Sets up a session to the server. The key exchange algorithms are only narrowed when the
        /// advanced options are shown; otherwise every algorithm is allowed. SSH always encrypts, so
        /// useSSL adds nothing to the session.
        /// </summary>
        public static Rebex.Net.Sftp OpenConnection(string serverName, int port, bool useSSL, bool enableCompression, bool useAdvancedOptions, SshKeyExchangeAlgorithm keyExchangeAlgorithms)
        {
            SshParameters parameters = new SshParameters();
            parameters.Compression = enableCompression;
            if (useAdvancedOptions)
            {
                parameters.KeyExchangeAlgorithms = keyExchangeAlgorithms;
            }

            log.Debug("connecting to sftp server " + serverName + ":" + port);
            Rebex.Net.Sftp sftpClient = new Rebex.Net.Sftp();
            sftpClient.Connect(serverName, port, parameters);
            return sftpClient;
        }

        public static void Login(Rebex.Net.Sftp sftpClient, string username, string password)
        {
            sftpClient.Login(username, password);
        }

        /// <summary>
        /// Logs in with a private key; certPassword may be null for a key without a passphrase.
        /// </summary>
        public static void LoginWithCert(Rebex.Net.Sftp sftpClient, string username, byte[] cert, string certPassword)
        {
            SshPrivateKey privateKey = new SshPrivateKey(cert, certPassword);
            sftpClient.Login(username, privateKey);
        }

        /// <summary>
        /// Disconnects when still connected and always releases the session.
        /// </summary>
        public static void CloseConnection(Rebex.Net.Sftp sftpClient)
        {
            if (sftpClient == null)
                return;
            try
            {
                if (sftpClient.IsConnected)
                    sftpClient.Disconnect();
            }
            finally
            {
                sftpClient.Dispose();
            }
        }
    }
}
