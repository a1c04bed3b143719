/*
 * Wraps one action button's source, which is either a BaseActionType or an ActionHeader, together
 * with an optional ActionButtonOverride, and works out the button's category, label, sort index
 * and display type. The category, label and sort index getters use the source unless an override
 * exists with OverrideDisplayInfo set. In that case they use the override's own fields. The
 * create-element flag never consults the override.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public sealed class ActionButtonInfo
    {
        /// <summary>
        /// Each constructor fills one of Action and ActionHeader and leaves the other unset, which
        /// is why the getters test Action first and then ActionHeader.
        /// </summary>
        public ActionButtonInfo(BaseActionType action, [AllowNull]ActionButtonOverride @override)
        {
            if (action == null) throw new ArgumentNullException("action");
            this.Action = action;
            this.Override = @override;
        }

        public ActionButtonInfo(ActionHeader action, [AllowNull] ActionButtonOverride @override)
        {
            if (action == null) throw new ArgumentNullException("action");
            this.ActionHeader = action;
            this.Override = @override;
        }

        public BaseActionType Action { get; private set; }
        
        /// <summary>
        /// This property has a public setter, so it can be replaced after construction; the getters
        /// still prefer Action whenever Action is set.
        /// </summary>
        public ActionHeader ActionHeader { get; set;  }
        
        public ActionButtonOverride Override { get; private set; }

        public String Category
        {
            get
            {
                if (Override == null || !Override.OverrideDisplayInfo)
                {
                    if (Action != null)
                    {
                        return Action.Category;
                    }

                    if (ActionHeader != null)
                    {
                        return ActionHeader.Ca;
                    }
                }

                // Reached when the override applies. A category is reported only if ShowInCategory
                // is true; otherwise the empty string is returned.
                return Override.ShowInCategory ? Override.OverridedCategory : String.Empty;
            }
        }

        public String Label
        {
            get
            {
                if (Override == null || !Override.OverrideDisplayInfo)
                {
                    if (Action != null)
                    {
                        return Action.Name;
                    }

                    if (ActionHeader != null)
                    {
                        return ActionHeader.Nm;
                    }
                }

                return Override.OverridedActionName;
            }
        }

        public Int32 SortIndex
        {
            get
            {
                if (Override == null || !Override.OverrideDisplayInfo )
                {
                    if (Action != null)
                    {
                        return Action.Order;
                    }

                    if (ActionHeader != null)
                    {
                        return ActionHeader.Or;
                    }
                }

                return Override.OverridedSortIndex;
            }
        }

        public ActionDisplayType DisplayType
        {
            get
            {

                // A Default override type keeps the source's display type even when
                // OverrideDisplayInfo is true. For example, OverridedType Minor yields
                // ActionDisplayType.Minor, while Default falls through to Action.DisplayType.
                if (Override == null || !Override.OverrideDisplayInfo || Override.OverridedType == ActionButtonOverrideType.Default)
                {
                    if (Action != null)
                    {
                        return Action.DisplayType;
                    }

                    if (ActionHeader != null)
                    {
                        return ActionHeader.DisplayType;
                    }
                }

                if (Override.OverridedType == ActionButtonOverrideType.Primary)
                    return ActionDisplayType.Primary;

                if (Override.OverridedType == ActionButtonOverrideType.Minor)
                    return ActionDisplayType.Minor;

                // Any override type other than Default, Primary or Minor maps to Cancel.
                return ActionDisplayType.Cancel;
            }
        }

        /// <summary>
        /// Read straight from the source action or header, with no part played by the override;
        /// false is returned if neither is set.
        /// </summary>
        public bool IsCreatElementAction
        {
            get
            {
                if (Action != null)
                {
                    return Action.IsCreateElementAction;
                }

                if (ActionHeader != null)
                {
                    return ActionHeader.IsCreateElementAction;
                }

                return false;
            }
        }


    }
}
