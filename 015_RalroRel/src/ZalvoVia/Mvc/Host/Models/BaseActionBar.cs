/*
 * Holds the settings for an action bar as plain settable properties with no logic. The base class
 * holds limits on primary and secondary actions, flags, and CSS class names. The derived model
 * adds entity and folder identifiers, default-action information, action filters, entity actions
 * and action headers.
 */
using Welnotec.Components.Page;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Actions;

namespace ZalvoVia.Mvc.Host.Models
{
	/// <summary>
	/// The constructor assigns nothing, so every property starts at zero, false or null until a
	/// caller sets it.
	/// </summary>
	public class BaseActionBar
    {
        public int MinPrimaryActions { get; set; }
        public int MinSecondaryActions { get; set; }
        public bool ShowAllButton { get; set; }
        public bool IsInDesignMode { get; set; }

        public string ActionButtonsCssClass { get; set; }
        public string MenuCssClass { get; set; }

        public BaseActionBar() { }
    }

    public class BaseActionBarActionsModel : BaseActionBar
    {
        public bool FilterActions { get; set; }

        public ActionButtonOverride[] ActionFilters { get; set; }

        /// <summary>
        /// HasDefaultAction and DefaultAction are separate properties, and nothing here keeps them
        /// consistent with each other.
        /// </summary>
        public bool HasDefaultAction { get; set; }
        public DefaultActionButtonInfo DefaultAction { get; set; }
        public bool ReloadActions { get; set; }
        public string ActionsSource { get; set; }
        public string EntityId { get; set; }
        public string FolderId { get; set; }
        public string EntityTypeName { get; set; }
        public bool ShowEntityActions { get; set; }
        public EntityReportAction[] EntityActions { get; set; }
        public ActionHeader[] ActionHeaders { get; set; }
        public BaseActionBarActionsModel() { }
    }
}
