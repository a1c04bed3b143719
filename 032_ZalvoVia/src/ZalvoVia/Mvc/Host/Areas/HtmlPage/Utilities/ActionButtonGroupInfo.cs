using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TorveNor.ServiceLayer.Actions;
using TorveNor.Design.Properties;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    /// <summary>
    /// Groups buttons under one label; a new GUID is used as the Id on every construction, so Ids
    /// are not stable across requests.
    /// </summary>
    public sealed class ActionButtonGroupInfo
    {
        public ActionButtonGroupInfo(String label, ActionButtonInfo[] buttons, [AllowNull] ActionDisplayType? displayTypeOverride = null)
        {
            this.Label = label;
            this.Buttons = buttons;
            this.DisplayTypeOverride = displayTypeOverride;
            this.Id = Guid.NewGuid().ToString();
        }

        public String Id { get; private set; }

        public String Label { get; private set; }

        public ActionButtonInfo[] Buttons { get; private set; }

        public int SortOrder { get; set; }

        /// <summary>
        /// A context menu is needed only when there is more than one button; a single button is
        /// shown directly.
        /// </summary>
        public bool hasContextmenu{
            get{
                return ((Buttons != null) && (Buttons.Count() > 1));
            }
        }

        /// <summary>
        /// This will override the display type for all of these buttons.
        /// </summary>
        public ActionDisplayType? DisplayTypeOverride {get; private set; }

        public bool IsPrimary
        {
            get
            {
                // if they are ALL ActionDisplayType.Primary then the group display as Primary.
                // or if there is an override set.
                return Buttons.All(a => (DisplayTypeOverride ?? a.DisplayType) == ActionDisplayType.Primary);
            }
        }
    }
}
