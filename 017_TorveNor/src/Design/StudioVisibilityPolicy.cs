/*
 * Where an item is visible. StudioOnly is the default value (0), and the Description texts give
 * display names.
 */
using System.Xml.Serialization;
using System.ComponentModel;

namespace TorveNor.Design
{
    public enum StudioVisibilityPolicy
    {
        [Description("Studio Only")]
        StudioOnly,

        [Description("Studio And User Portal")]
        StudioAndUserPortal
    }
}
