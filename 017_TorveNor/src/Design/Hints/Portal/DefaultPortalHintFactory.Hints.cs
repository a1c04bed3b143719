/*
 * Builds the portal's tip set of fifteen tips, one per portal area, each of its own hint data
 * type, and then drops those the user has hidden. The list is rebuilt on every call. HintOrder
 * rises in steps of 10, from 10 to 150, in list order.
 */
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Hints.Portal
{
    /// <summary>
    /// The tips of the portal: the folder tree, the search bars, the action bars and buttons,
    /// navigation, refresh, lock and settings. Tips the user hid are left out.
    /// </summary>
    public partial class DefaultPortalHintFactory
    {
        /// <summary>
        /// Other factories may add their tips (e.g. of the page shown in the portal).
        /// </summary>
        public bool ExpectMoreHints => true;

        /// <summary>
        /// userContext and applicationContext are accepted but never read, so the result depends
        /// only on the hidden-tip settings.
        /// </summary>
        public AbstractHintData[] GetHintData(AbstractUserContext userContext, object applicationContext)
        {
            // Only the manage-actions tip sets ActionCategory, to Categories.Manage. All HintIDs
            // are distinct, so hiding one tip removes exactly that tip.
            List<AbstractHintData> hints = new List<AbstractHintData>
            {
                new FolderHintData() { HintID = "PORTAL.FOLDERS", Hint = "Browse folders here; the selected folder's pages open on the right.", HintOrder = 10 },
                new HomeFolderHintData() { HintID = "PORTAL.HOME", Hint = "Click here to go back to your home folder.", HintOrder = 20 },
                new TopSearchBarHintData() { HintID = "PORTAL.TOP_SEARCH", Hint = "Search everything you have access to from here.", HintOrder = 30 },
                new SearchHintData() { HintID = "PORTAL.SEARCH", Hint = "Search the items of the current folder.", HintOrder = 40 },
                new AdvancedSearchHintData() { HintID = "PORTAL.ADVANCED_SEARCH", Hint = "Use advanced search to narrow results by type, date or folder.", HintOrder = 50 },
                new ActionsLeftButtonHintData() { HintID = "PORTAL.ACTIONS", Hint = "Open the actions of the current folder here.", HintOrder = 60 },
                new ActionsSearchHintData() { HintID = "PORTAL.ACTIONS_SEARCH", Hint = "Type to find an action by name.", HintOrder = 70 },
                new ActionBarActionHintData() { HintID = "PORTAL.ACTION_BAR.MANAGE", Hint = "Manage actions change the settings and pages of this folder.", HintOrder = 80, ActionCategory = Categories.Manage },
                new SubMenuBarHintData() { HintID = "PORTAL.SUB_MENU", Hint = "More actions are grouped in these menus.", HintOrder = 90 },
                new RightActionButtonHintData() { HintID = "PORTAL.RIGHT_ACTIONS", Hint = "Actions of the selected item are available here.", HintOrder = 100 },
                new AddPinnedButtonHintData() { HintID = "PORTAL.PIN", Hint = "Pin folders or items you use often for quick access.", HintOrder = 110 },
                new BandAndForthButtonsHintData() { HintID = "PORTAL.BACK_FORTH", Hint = "Move back and forth through the places you visited.", HintOrder = 120 },
                new RefreshHintData() { HintID = "PORTAL.REFRESH", Hint = "Refresh the content of the current page.", HintOrder = 130 },
                new LockHintData() { HintID = "PORTAL.LOCK", Hint = "Lock the layout so page parts cannot be moved by accident.", HintOrder = 140 },
                new SettingsHintData() { HintID = "PORTAL.SETTINGS", Hint = "Change your personal settings here.", HintOrder = 150 }
            };
            // IsHintHidden is asked once per tip, with null as its second argument and true as its
            // third. Where keeps the list order, so the returned array stays in HintOrder order.
            return hints.Where(h => !HintsSettings.IsHintHidden(h.HintID, null, true)).ToArray();
        }
    }
}
