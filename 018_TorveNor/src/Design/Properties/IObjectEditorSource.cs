using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Provides input editors for a flow input source.
    /// </summary>
    public interface IObjectEditorSource
    {
        EditorInformation[] GetEditors();
    }

    /// <summary>
    /// Serialized by member name, so renaming a member changes its wire value.
    /// </summary>
    [DataContract]
    public enum ObjectEditorType
    {
        [EnumMember]
        AboveProperties,
        [EnumMember]
        BelowProperties,
        [EnumMember]
        InsteadOfProperties,
        [EnumMember]
        OnInitialCreate
    }
}
