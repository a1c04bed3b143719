/*
 * Outline style for validation; Surround is the default value (0).
 */
using System.Xml.Serialization;

namespace TorveNor.Design
{
    public enum ValidationOutlineType
    {
        Surround,
        Underline,
        Off
    }
}
