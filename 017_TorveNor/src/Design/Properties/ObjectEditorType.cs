using System.Runtime.Serialization;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Serialized over WCF, so the explicit numbers must stay as they are.
    /// </summary>
    [DataContract]
    public enum ObjectEditorType
    {
        [EnumMember]
        AboveProperties=0,
        [EnumMember]
        BelowProperties=1,
        [EnumMember]
        InsteadOfProperties=2,
        /// <summary>
        /// This should be used to define some "new" behaviors for an object editors 
        /// with no properties...this would allow you to have the editor initialize
        /// with some default operations, using the whitelisted context binding.
        /// </summary>
        [EnumMember]
        OnInitialCreate=3,
        /// <summary>
        /// Basically the "main button" on the object editor itself
        /// </summary>
        [EnumMember]
        AsPrimaryAction =4
    }
}
