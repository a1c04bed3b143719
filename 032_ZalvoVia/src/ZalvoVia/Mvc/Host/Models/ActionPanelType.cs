using System.Web;
using ZalvoVia.Options;
using ZalvoVia.Options.Administration;
using Utility.SearchUtility;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Models
{
    /// <summary>
    /// Kind of item an action panel is shown for.
    /// </summary>
    public enum ActionPanelType
    {
        Folder,
        Entity
    }
}
