namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// How an HTTPS certificate path setting is read.
    /// </summary>
    public enum HttpsCerificateLocation
    {
        /// <summary>
        /// The certificate can have either a full path or use the EnvironmentPath macro
        /// </summary>
        PhysicalFilePath,
        
        /// <summary>
        /// Certificate must be indicated in the format {certificateStore} {certificateFile}, EX: LocalMachine my (Windows)
        /// </summary>
        CertificateStore
    }
}
