/*
 * Enumerates action kinds, with Unkown first so it is the zero value a default-initialized field
 * takes.
 */
using System.Web;
using TorveNor;
using TorveNor.ComponentData.Overrides;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{   
    public enum PlatformActionType
    {
        Unkown,
        RunFlow,
        OpenUrl,
        Default
    }
}
