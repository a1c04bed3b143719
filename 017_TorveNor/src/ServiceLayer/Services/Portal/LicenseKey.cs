using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Portal
{
    /// <summary>
    /// A licence installed from the licence server: its id and the decoded key data, read by the
    /// licence policy at the next start.
    /// </summary>
    [ORMEntity("license_key")]
    public class LicenseKey : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        public string keyId;

        [ORMField]
        public byte[] keyData;
    }
}
