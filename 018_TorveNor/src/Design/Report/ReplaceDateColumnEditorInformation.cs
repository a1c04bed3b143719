/*
 * Serializable editor information that names a calculated column type and a source column
 * identifier.
 */
using TorveNor.Design.Properties;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    public sealed class ReplaceDateColumnEditorInformation : EditorInformation
    {
        [DataMember]
        public string CalculatedColumnTypeName { get; set; }
        [DataMember]
        public string SourceColumnId { get; set; }
    }
}
