/*
 * Serializable editor information that names a form and one of its components by their
 * identifiers.
 */
using NorbeTix.UI.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form
{
    [DataContract]
    public class FormComponentEditorInformation : EditorInformation
	{
        [DataMember]
	    public string FormId { get; set; }

        [DataMember]
	    public string ComponentId { get; set; }
    }
}
