/*
 * Serializable object carrying a single object context identifier. The identifier is sent with the
 * data contract but hidden from the property editor.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Localization;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.UserObjectInstances;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Design.Report.Service.Comunication
{
    [DataContract]
    public class RemoteEditableObject
    {
        [PropertyHidden]
        [DataMember]
        public string ObjectContextID { get; set; }
    }
}
