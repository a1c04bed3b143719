using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Utilities;

namespace TorveNor.Design.Page
{ 
    /// <summary>
    /// Takes in an Orientation as the enum type
    /// Landscape or Portrait
    /// </summary>
    [DataContract]
    public enum PDFPageOrientation
    {
         /// <summary>
         /// Landscape is 0, so it is the default value when none is set.
         /// </summary>
         [EnumMember]
         Landscape,
         [EnumMember]
         Portrait
    }
}
