/*
 * Enumerates forced modes with explicit values from None at 0 to Tablet at 5; SL is 1 and NoSL is
 * 2.
 */
using System.ComponentModel.Design;
using System.Web;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities;

namespace ZalvoVia.Security
{
    public enum ForceMode
    {
        None = 0,
        SL = 1,
        NoSL = 2,
        Html = 3,
        Mobile = 4,
        Tablet = 5
    }
}
