/*
 * Names five browsers, Chrome, Safari, Firefox, Internet Explorer and Opera, plus a DontKnow
 * member for a browser that has not been identified.
 */
using System.Web;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using System.Xml.Schema;
using Welnotec.Components.Page.Tiles;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Comunication;
using System.ServiceModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.Data;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report;
using Newtonsoft.Json;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public enum Browser
    {
        /// <summary>
        /// This is the first member, with value 0, so default(Browser) and any unassigned Browser
        /// field read as DontKnow rather than as a real browser until they are set.
        /// </summary>
        DontKnow,
        Chrome,
        Safari,
        Firefox,
        InternetExplorer,
        Opera
    }
}
