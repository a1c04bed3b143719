/*
 * Holds the settings for a part that runs assignments: where an assignment id comes from, what to
 * show when none is found, how fetching starts, and CSS classes for its buttons, refresh link and
 * flow container. One flag, GetAssignmentIdfromSelectionBus, splits the settings into two groups
 * through hidden-by-value attributes. The report-driven ones (report id, fetch on start, start
 * button name, and the start and next button classes) use the arguments true, true, while
 * SelectionBusName uses true, false. Every property stores its field first and then raises a
 * change notification with its own name.
 */
using System;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using System.ComponentModel;

namespace Welnotec.Components.Page
{
    public class RunAssignmentsSilverPart : SilverPart, INotifyPropertyChanged
    {
        /// <summary>
        /// One backing field per property below; each starts null or false until set.
        /// </summary>
        private string reportID;
        private string noAssignmentFoundMessage;
        private bool fetchOnStart;
        private string startButtonName;
        private bool getAssignmentIdfromSelectionBus;
        private string selectionBusName;
        private String startButtonCssClass;
        private String nextButtonCssClass;
        private String refreshLinkCssClass;
        private String flowContainerCssClass;

        /// <summary>
        /// Edited through the report picker, and shares order 0 in the Data group with
        /// GetAssignmentIdfromSelectionBus.
        /// </summary>
        [WritableValue]
        [ReportPickerEditor]
        [PropertyHiddenByValue("GetAssignmentIdfromSelectionBus", true, true)]
        [PropertyClassification(0, "Report Id", "Data")]
        public string ReportId
        {
            get
            {
                return this.reportID;
            }
            set
            {
                this.reportID = value;
                this.OnPropertyChanged("ReportId");
            }
        }


        [WritableValue]
        [PropertyClassification(2, "No Assignment Found Message", "Data")]
        public string NoAssignmentFoundMessage
        {
            get
            {
                return this.noAssignmentFoundMessage;
            }
            set
            {
                this.noAssignmentFoundMessage = value;
                this.OnPropertyChanged("NoAssignmentFoundMessage");
            }
        }

        [WritableValue]
        [PropertyHiddenByValue("GetAssignmentIdfromSelectionBus", true, true)]
        [PropertyClassification(3, "Fetch On Start", "Data")]
        public bool FetchOnStart
        {
            get
            {
                return this.fetchOnStart;
            }
            set
            {
                this.fetchOnStart = value;
                // The notification name FetchOnStart is also what the second hidden-by-value
                // attribute on StartButtonName refers to.
                this.OnPropertyChanged("FetchOnStart");
            }
        }

        /// <summary>
        /// Keyed on two flags at once, the selection-bus flag and FetchOnStart, each with the
        /// arguments true, true.
        /// </summary>
        [WritableValue]
        [PropertyClassification(4, "Start Button Name", "Data")]
        [PropertyHiddenByValue("GetAssignmentIdfromSelectionBus", true, true)]
        [PropertyHiddenByValue("FetchOnStart", true, true)]
        public string StartButtonName
        {
            get
            {
                return this.startButtonName;
            }
            set
            {
                this.startButtonName = value;
                this.OnPropertyChanged("StartButtonName");
            }
        }

        [WritableValue]
        [PropertyClassification(0, "Get Assignment Id from Selection Bus", "Data")]
        public bool GetAssignmentIdfromSelectionBus
        {
            get
            {
                return this.getAssignmentIdfromSelectionBus;
            }
            set
            {
                this.getAssignmentIdfromSelectionBus = value;
                // Changing this flag raises a notification named GetAssignmentIdfromSelectionBus,
                // the name the hidden-by-value attributes on six other properties refer to, so
                // this string must stay in step with those attributes.
                this.OnPropertyChanged("GetAssignmentIdfromSelectionBus");
            }
        }

        /// <summary>
        /// Uses false as the last argument where the report-driven settings use true, so it is
        /// keyed on the selection-bus flag the opposite way from them.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Selection Bus Name", "Data")]
        [PropertyHiddenByValue("GetAssignmentIdfromSelectionBus", true, false)]
        public string SelectionBusName
        {
            get
            {
                return this.selectionBusName;
            }
            set
            {
                this.selectionBusName = value;
                this.OnPropertyChanged("SelectionBusName");
            }

        }

        [WritableValue]
        [PropertyHiddenByValue("GetAssignmentIdfromSelectionBus", true, true)]
        [PropertyClassification(-6, "Start Button Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String StartButtonCssClass
        {
            get { return startButtonCssClass; }
            set
            {
                startButtonCssClass = value;
                OnPropertyChanged("StartButtonCssClass");
            }
        }

        /// <summary>
        /// Keyed on the selection-bus flag like StartButtonCssClass; the refresh link and flow
        /// container classes below carry no such attribute.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-6, "Start Button Css Class", "View", "Css Classes")]
        [PropertyHiddenByValue("GetAssignmentIdfromSelectionBus", true, true)]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String NextButtonCssClass
        {
            get { return nextButtonCssClass; }
            set
            {
                nextButtonCssClass = value;
                OnPropertyChanged("NextButtonCssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(-6, "Refresh Link Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String RefreshLinkCssClass
        {
            get { return refreshLinkCssClass; }
            set
            {
                refreshLinkCssClass = value;
                OnPropertyChanged("RefreshLinkCssClass");
            }
        }

        /// <summary>
        /// Stored and notified like the other class settings; a value never set stays null.
        /// </summary>
        [WritableValue]
        [PropertyClassification(-6, "Flow Container Css Class", "View", "Css Classes")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String FlowContainerCssClass
        {
            get { return flowContainerCssClass; }
            set
            {
                flowContainerCssClass = value;
                OnPropertyChanged("FlowContainerCssClass");
            }
        }
    }

}
