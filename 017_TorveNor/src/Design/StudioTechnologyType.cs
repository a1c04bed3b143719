/*
 * Studio technology choice; Silverlight is the default value (0).
 */
using System.Xml.Serialization;

namespace TorveNor.Design
{
    public enum StudioTechnologyType
    {
        Silverlight, 
        HTML
    }
}
