/*
 * Simple or Full rich-text editor mode, marked for data-contract serialization.
 */
using System.Runtime.Serialization;

namespace TorveNor.Design.Properties.Attributes
{
    [DataContract]
    public enum RichTextEditorMode
    {
        [EnumMember]
        Simple,
        [EnumMember]
        Full
    }
}
