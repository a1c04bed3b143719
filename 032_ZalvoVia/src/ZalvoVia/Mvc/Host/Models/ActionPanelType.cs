/*
 * Distinguishes two action panel kinds: one for folders, one for entities.
 */
using System.Web;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum ActionPanelType
    {
        Folder,
        Entity
    }
}
