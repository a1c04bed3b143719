namespace TorveNor.Design.Flow.CoreSteps.Email
{
    /// <summary>
    /// The mail server connection settings a mail step read from its inputs.
    /// </summary>
    public class ConnectionData
    {
        public string Server { get; set; }

        public int Port { get; set; }

        /// <summary>
        /// True for a connection secured with implicit SSL/TLS.
        /// </summary>
        public bool Secured { get; set; }

        public string Username { get; set; }

        public string Password { get; set; }
    }
}
