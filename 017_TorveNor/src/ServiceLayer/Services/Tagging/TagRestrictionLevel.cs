/*
 * Lists three tag restriction levels: no restriction, restricting to types, or restricting
 * browsing to types.
 */
using System.Drawing.Imaging;
using System.ServiceModel;
using TorveNor.ServiceLayer;
using TorveNor.Data.ORMapper;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    public enum TagRestrictionLevel
    {
        DoNotRestrict,
        RestrictToTypes,
        RestrictBrowsingToTypes
    }
}
