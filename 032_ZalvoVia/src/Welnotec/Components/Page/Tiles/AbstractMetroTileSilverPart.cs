/*
 * Configures a tile part that draws on a flow chosen through a flow picker that is given a
 * behavior type name. It stores the flow id, four refresh-on-change flags and a date-range option.
 * It reports the flow as an element usage and exposes the date-range option as ShowDateRangePicker
 * for IDateRangeAware. The derived tile parts inherit all of it.
 */
using System;
using System.Web;
using NorbeTix.UI.Controls;
using TorveNor.Design.Page;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design;

namespace Welnotec.Components.Page.Tiles
{
    [Writable]
    public class AbstractMetroTileSilverPart : SilverPart, IDateRangeAware, IElementLinkProvider
    {
        private string flowId;
        /// <summary>
        /// The four refresh flags default to false, and their setters assign without raising any
        /// change notification.
        /// </summary>
        private bool refreshOnTreeChange = false;
        private bool refreshOnCurrentFolderChange = false;
        private bool refreshOnAnyFolderChange = false;
        private bool refreshOnContainedEntityChange = false;
        /// <summary>
        /// WritableValue sits on this private field rather than on the GetDateRangeFilter property,
        /// and both ShowDateRangePicker and GetDateRangeFilter read it.
        /// </summary>
        [WritableValue]
        private bool getDateRangeFilter;

        [WritableValue]
        [ElementRegistrationPickerEditor(ElementType.Flow, BehaviorTypeName = 
            "TorveNor.Design.Flow.CoreSteps.Metro.TileReturnFlowBehavior")]
        [RequiredProperty("Please select the flow")]
        [PropertyClassification(0, "Flow", "Common Properties")]
        public virtual string FlowId
        {
            get { return flowId; }
            set
            {
                // An unchanged flow id skips the notification.
                if (flowId == value)
                    return;
                flowId = value;
                OnPropertyChanged("FlowId");
            }
        }

        [WritableValue]
        [PropertyClassification(4, "Refresh on Tree Change", "Behavior")]
        public bool RefreshOnTreeChange
        {
            get
            {
                return this.refreshOnTreeChange;
            }
            set
            {
                this.refreshOnTreeChange = value;
            }
        }

        [WritableValue]
        [PropertyClassification(3, "Refresh on Current Folder Change", "Behavior")]
        public bool RefreshOnCurrentFolderChange
        {
            get
            {
                return this.refreshOnCurrentFolderChange;
            }
            set
            {
                this.refreshOnCurrentFolderChange = value;
            }
        }
        
        [WritableValue]
        [PropertyClassification(1, "Refresh on Any Folder Change", "Behavior")]
        public bool RefreshOnAnyFolderChange
        {
            get
            {
                return this.refreshOnAnyFolderChange;
            }
            set
            {
                this.refreshOnAnyFolderChange = value;
            }
        }

        [WritableValue]
        [PropertyClassification(2, "Refresh on Contained Entity Change", "Behavior")]
        public bool RefreshOnContainedEntityChange
        {
            get
            {
                return this.refreshOnContainedEntityChange;
            }
            set
            {
                this.refreshOnContainedEntityChange = value;
            }
        }

        /// <summary>
        /// A read-only view of the same field as GetDateRangeFilter, so setting that property
        /// changes what this returns.
        /// </summary>
        public bool ShowDateRangePicker
        {
            get { return getDateRangeFilter; }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Returns null, not an empty array, when no flow is set; a flow id "x" gives a
            // one-element array with a Flow entry for "x".
            return string.IsNullOrWhiteSpace(this.FlowId) ? null : new ElementUsageData[] { new ElementUsageData
            {
                ToEntityId = this.FlowId,
                Role = ElementUsageRole.Flow
            }};
        }


        [PropertyClassification(20, "Respect Date Range Filter on Page", "Common Properties")]
        public bool GetDateRangeFilter {
            get => this.getDateRangeFilter;
            // Goes through ChangeProperty with the field by reference, unlike the other setters
            // here, which assign their fields directly.
            set => this.ChangeProperty(ref getDateRangeFilter, value, "GetDateRangeFilter");
        }
    }

}
