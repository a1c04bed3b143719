/*
 * Configures an actions bar plugin through designer properties: whether an 'All' button shows,
 * whether actions are filtered through a list of ActionButtonOverride entries, minimum counts of
 * primary and secondary actions, an optional default action and two CSS class choices.
 * Notification goes through OnPropertyChanged and ChangeProperty, both inherited from the base
 * plugin, with names passed as literals that must match the property names. ShowAllButton and
 * FilterActions skip notification when the value is unchanged. ActionFilters, the minimum counts
 * and the CSS classes notify on every assignment, so their listeners can see repeated events for
 * the same value.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

using Plugin = NorbeTix.UI.Forms.SilverFormComponentBase;
using TorveNor.Design.Properties.Attributes;


namespace Welnotec.Components.Page
{
    public class ActionsBar : Plugin
    {
        private bool showAllButton = true;

        [WritableValue]
        [PropertyClassification(10, "Show 'All' button", new string[] {"Display Info"})]
        public bool ShowAllButton
        {
            get
            {
                return showAllButton;
            }

            set
            {
                if (showAllButton == value) return;
                showAllButton = value;
                OnPropertyChanged("ShowAllButton");
            }
        }
        
        private bool filterActions = false;

        [WritableValue]
        [PropertyClassification(20, "Filter actions", new string[] {"Display Info"})]
        public bool FilterActions
        {
            get
            {
                return filterActions;
            }

            set
            {
                if (filterActions == value) return;
                filterActions = value;
                OnPropertyChanged("FilterActions");
            }
        }

        /// <summary>
        /// Starts as null rather than an empty array, so code reading ActionFilters must handle
        /// null as well as zero entries. The setter keeps the array reference it is given, so later
        /// edits to the elements do not raise ActionFilters again.
        /// </summary>
        private ActionButtonOverride[] actionFilters = null;
        [WritableValue]
        [PropertyClassification(30, "Action filters", new string[] {"Display Info"})]
        [PropertyHiddenByValue("FilterActions", false, true)]
        public ActionButtonOverride[] ActionFilters
        {
            get
            {
                return actionFilters;
             }

            set
            {
                actionFilters = value;
                OnPropertyChanged("ActionFilters");
            }
        }
        
        private int minPrimaryActions;
        /// <summary>
        /// Uses true where ActionFilters uses false for the same FilterActions property, so the two
        /// minimum counts and the filter list are keyed to opposite states of that flag.
        /// </summary>
        [WritableValue]
        [PropertyClassification(31, "Minimum Number of Primary Actions", new string[] {"Display Info"})]
        [PropertyHiddenByValue("FilterActions", true, true)]
        public int MinPrimaryActions
        {
            get
            {
                return minPrimaryActions;
            }

            set
            {
                // No range check is applied; zero and negative values are stored exactly as given.
                minPrimaryActions = value;
                OnPropertyChanged("MinPrimaryActions");
            }
        }
        
        private int minSecondaryActions;
        [WritableValue]
        [PropertyClassification(32, "Minimum Number of Secondary Actions", new string[] {"Display Info"})]
        [PropertyHiddenByValue("FilterActions", true, true)]
        public int MinSecondaryActions
        {
            get
            {
                return minSecondaryActions;
            }

            set
            {
                minSecondaryActions = value;
                OnPropertyChanged("MinSecondaryActions");
            }
        }
        
        private bool hasDefaultAction = false;
        [WritableValue]
        [PropertyClassification(10, "Has Default Action", new string[] { "Default Action" })]
        public bool HasDefaultAction
        {
            get { return hasDefaultAction; }
            set 
            {
                // Hands both storing and notification to the inherited ChangeProperty, which
                // receives the field by reference.
                ChangeProperty<bool>(ref hasDefaultAction, value, "HasDefaultAction");
            }
        }

        /// <summary>
        /// Starts null and stays null until assigned, whether or not HasDefaultAction is switched
        /// on.
        /// </summary>
        private DefaultActionButtonInfo defaultAction = null;

        [WritableValue]
        [PropertyClassification(20, "Default Action", new string[] { "Default Action" })]
        [PropertyHiddenByValue("HasDefaultAction", false, true)]
        public DefaultActionButtonInfo DefaultAction
        {
            get
            {
                return defaultAction;
            }

            set
            {
                ChangeProperty<DefaultActionButtonInfo>(ref defaultAction, value, "DefaultAction");
            }
        }
        
        private string actionButtonsCssClass;
        
        /// <summary>
        /// Both CSS properties name CssClassList as the source of their dropdown choices and share
        /// order -5 under the View / Css Classes categories.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Action Buttons Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList",SelectStringEditorType.DropdownList, true)]
        public string ActionButtonsCssClass
        {
            get { return actionButtonsCssClass; }
            set
            {
                actionButtonsCssClass = value;
                OnPropertyChanged("ActionButtonsCssClass");
            }
        }
        
        private string menuCssClass;
        
        [WritableValue]
        [PropertyClassification(-5, "Menu Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList",SelectStringEditorType.DropdownList, true)]
        public string MenuCssClass
        {
            get { return menuCssClass; }
            set
            {
                menuCssClass = value;
                OnPropertyChanged("MenuCssClass");
            }
        }
    }
}
