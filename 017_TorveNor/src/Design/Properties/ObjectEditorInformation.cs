/*
 * Serializable list of editor descriptions. The internal constructor copies any sequence into an
 * array; the public one leaves Editors null.
 */
using System.Linq;
using System.Runtime.Serialization;
namespace TorveNor.Design.Properties
{
    [DataContract]
    public class ObjectEditorInformation
    {
        [DataMember]
        public EditorInformation[] Editors { get; set; }
        internal ObjectEditorInformation(System.Collections.Generic.IEnumerable<EditorInformation> editors)
        {
            this.Editors = editors.ToArray();
        }

        public ObjectEditorInformation()
        {
        }
    }
}
