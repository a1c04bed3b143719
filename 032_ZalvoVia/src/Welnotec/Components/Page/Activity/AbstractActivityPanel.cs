/*
 * Defines the designer-editable settings shared by the activity and timeline panels;
 * FolderTimelineSilverPart and RuntimeCasePart inherit it. Each property pairs a private backing
 * field with a setter that stores the value and then raises OnPropertyChanged with the property's
 * own name. The attributes mark each value as writable and give it a sort order, display name and
 * category path. They can also hide a setting behind another property's value or offer a CSS class
 * dropdown.
 */
using Decisions.Models;
using System.Linq;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;

namespace Welnotec.Components.Page.Activity
{ 
    /// <summary>
    /// Nothing here depends on call order. The setters have no equality check, so assigning the
    /// same value again still raises a change notification.
    /// </summary>
    public class AbstractActivityPanel : SilverPart 
	{		
        /// <summary>
        /// Defaults are: filters shown, forced expand after 10 states, timestamps on. Every other
        /// flag starts false, and the CSS classes and bus name start null.
        /// </summary>
        private bool showFilters = true;
        private bool datainreverseOrder;
        private bool showPendingAssignments;
        private bool getFolderIdfromSelectionBus;
        private string selectionBusName;
        private SortBy sortBy = SortBy.LATEST;
        private StateHeadersMode stateHeadersMode;
        private MaxStatesMode maxStatesMode;
        private int maxStatesBeforeForcedExpand = 10;
        private bool turnOffTimeStamps = false;
        private bool hideStates;
        private string percentageBarCssClass;
        private string timelineItemCssClass;

        /// <summary>
        /// The string passed to OnPropertyChanged must match the property name exactly, so renaming
        /// a property means changing its literal too; the same holds for every setter in this
        /// class.
        /// </summary>
        [WritableValue, PropertyClassification(1, "Show Data In Reverse Order", new string[]{ "Data Display"})]
        public bool ShowDataInReverseOrder {
            get { return datainreverseOrder; } 
            set {
                datainreverseOrder = value;
                OnPropertyChanged("ShowDataInReverseOrder");    
            } 
        }

        [WritableValue, PropertyClassification(2, "Show Pending Assignments", new string[]{ "Data Display"})]
        public bool ShowPendingAssignments {
            get { return showPendingAssignments; } 
            set {
                showPendingAssignments = value;
                OnPropertyChanged("ShowPendingAssignments");    
            } 
        }

        /// <summary>
        /// Orders 1 and 5 are each used twice in Data Display: reverse order with bus name, and
        /// filters with sort.
        /// </summary>
        [WritableValue, PropertyClassification(0, "Get Folder Id from Selection Bus", new string[] { "Data Display" })]
        public bool GetFolderIdfromSelectionBus {
            get { return getFolderIdfromSelectionBus; } 
            set {
                getFolderIdfromSelectionBus = value;
                OnPropertyChanged("GetFolderIdfromSelectionBus");    
            } 
        }

        /// <summary>
        /// Visibility is tied to the value of GetFolderIdfromSelectionBus through
        /// PropertyHiddenByValue; the stored name is kept whatever that flag is.
        /// </summary>
        [WritableValue, PropertyClassification(1 , "Selection Bus Name", new string[] { "Data Display" })]
        [PropertyHiddenByValue("GetFolderIdfromSelectionBus",true,false)]
        public string SelectionBusName {
            get { return selectionBusName; } 
            set {
                selectionBusName = value;
                OnPropertyChanged("SelectionBusName");    
            } 
        }
 
        [WritableValue, PropertyClassification(5, "Show Filters", new string[] { "Data Display" })]
        public bool ShowFilters
        {
            get { return this.showFilters; }
            set
            {
                this.showFilters = value;
                OnPropertyChanged("ShowFilters");
            }
        }

        /// <summary>
        /// SortBy starts at SortBy.LATEST, while StateHeadersMode and MaxStatesMode start at their
        /// enums' zero value.
        /// </summary>
        [WritableValue, PropertyClassification(5, "Default Sort", new string[] { "Data Display" })]
        public SortBy SortBy {
            get { return this.sortBy; } 
            set {
                this.sortBy = value;
                OnPropertyChanged("SortBy");
            } 
        }

        [WritableValue, PropertyClassification(6, "State Headers Mode", new string[] { "Data Display" })]
        public StateHeadersMode StateHeadersMode {
            get { return this.stateHeadersMode; } 
            set {
                this.stateHeadersMode = value;
                OnPropertyChanged("StateHeadersMode");
            } 
        }
 
        [WritableValue, PropertyClassification(7, "Max States Mode", new string[] { "Data Display" })]
        public MaxStatesMode MaxStatesMode {
            get { return this.maxStatesMode; } 
            set {
                this.maxStatesMode = value;
                OnPropertyChanged("MaxStatesMode");
            } 
        }
    
        /// <summary>
        /// Hidden by value against MaxStatesMode.MAX_NEVER. The default of 10 stays stored, and
        /// zero or negative values are not rejected here.
        /// </summary>
        [WritableValue, PropertyClassification(8, "Max States Before Forced Expand", new string[] { "Data Display" })]
        [PropertyHiddenByValue("MaxStatesMode",  MaxStatesMode.MAX_NEVER, false)]
        public int MaxStatesBeforeForcedExpand {
            get { return maxStatesBeforeForcedExpand; } 
            set {
                maxStatesBeforeForcedExpand = value;
                OnPropertyChanged("MaxStatesBeforeForcedExpand");    
            } 
        }

        [WritableValue, PropertyClassification(9, "Turn off Timestamp", new string[] { "Data Display" })]
        public bool TurnOffTimeStamps
        {
            get { return this.turnOffTimeStamps; }
            set
            {
                this.turnOffTimeStamps = value;
                OnPropertyChanged("TurnOffTimeStamps");
            }
        }

        /// <summary>
        /// Lists the entities without their state headers; the timeline then sorts by state.
        /// </summary>
        [WritableValue, PropertyClassification(10, "Hide States", new string[] { "Data Display" })]
        public bool HideStates
        {
            get { return this.hideStates; }
            set
            {
                this.hideStates = value;
                OnPropertyChanged("HideStates");
            }
        }

        /// <summary>
        /// Negative order -5 and the View / Css Classes path keep both CSS settings apart from Data
        /// Display; the dropdown offers choices from CssClassList.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-5, "Percentage Bar Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)] 
        public string PercentageBarCssClass   
        {
            get { return percentageBarCssClass; } 
            set { percentageBarCssClass = value; 
            OnPropertyChanged("PercentageBarCssClass");
        } 
        }

        [WritableValue]
        [PropertyClassification(-5, "Timeline Item Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        public string TimelineItemCssClass   
        {
            get { return timelineItemCssClass; } 
            set { timelineItemCssClass = value; 
            OnPropertyChanged("TimelineItemCssClass");
        } 
        }
	} 
} 
