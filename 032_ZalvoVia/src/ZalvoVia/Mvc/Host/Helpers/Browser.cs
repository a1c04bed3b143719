using System.Web;
using System.Web.Optimization;
using System.Web.WebPages;
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Remote;
using NorbeTix.UI.Utilities;
using System.Web.Hosting;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using System.Web.Routing;
using Welnotec.Components.Page.Matrix;
using Welnotec.Components.Page;
using TorveNor.Design.Security.SecurityData;
using TorveNor.ServiceLayer.Services.Security;
using TorveNor.Data.Security.Providers;
using System.Web.SessionState;
using TorveNor.Design.Security;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using System.Xml.Schema;
using Welnotec.Components.Page.Tiles;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Utilities.Licensing;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Data;
using TorveNor.Module;
using TorveNor.Design.Report.Service.Comunication;
using System.ServiceModel;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Search;
using TorveNor.Data.ORMapper;
using TorveNor.Design.LocaleSettings;
using System.Web.Caching;
using TorveNor.Data;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor.Design.Report;
using TorveNor.Installation;
using Newtonsoft.Json;
using TorveNor.Design.Report.Service.Designer.Matrix;
using TorveNor.Tasks;
using TorveNor.Utilities.Caching;
using TorveNor.ServiceLayer.Services.ContextData;

namespace ZalvoVia.Mvc.Host.Helpers
{
    /// <summary>
    /// Browser detected for the request; DontKnow is used when none is recognized.
    /// </summary>
    public enum Browser
    {
        DontKnow,
        Chrome,
        Safari,
        Firefox,
        InternetExplorer,
        Opera
    }
}
