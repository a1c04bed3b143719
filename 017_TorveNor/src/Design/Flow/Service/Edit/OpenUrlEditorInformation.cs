/*
 * Serializable editor data for a flow step that opens a URL, adding an address and a new-window
 * flag to the inherited editor fields.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Service.Edit
{
    [DataContract]
    public class OpenUrlEditorInformation : FlowStepEditorInformation
    {
        /// <summary>
        /// Both members carry DataMember, so they are serialized together with the inherited editor
        /// information.
        /// </summary>
        [DataMember]
        public string URL { get; set; }

        [DataMember]
        public bool InNewWindow { get; set; }
    }
}
