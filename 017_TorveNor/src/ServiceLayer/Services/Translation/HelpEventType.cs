/*
 * Declares HelpEventType, whose three members are numbered 0 to 2 in declaration order, with Added
 * as the default.
 */
using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Folder;


namespace TorveNor.ServiceLayer.Services.Translation
{
    public enum HelpEventType
    {
        Added,
        Changed,
        Removed
    }
}
