/*
 * Data contract holding one module's license name, license data, and user and transaction limits,
 * serialized without an XML namespace.
 */
using System.Runtime.Serialization;

namespace TorveNor
{
    [DataContract(Namespace = "")]
    public class ModuleLicenseDetail
    {
        public ModuleLicenseDetail()
        {
        }

        [DataMember]
        public string ModuleName { get; set; }

        [DataMember]
        public string LicenseData { get; set; }

        [DataMember]
        public int UserLimit { get; set; }

        [DataMember]
        public int TransactionLimit { get; set; }
    }
}
