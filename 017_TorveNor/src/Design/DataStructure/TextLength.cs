/*
 * Text length choice; its Description states that Default means 255 characters.
 */
using System.Xml.Serialization;

namespace TorveNor.Design.DataStructure
{
    public enum TextLength
    {
        [System.ComponentModel.Description("Default (255 characters)")]
        Default, 
        Specify, 
        Max
    }
}
