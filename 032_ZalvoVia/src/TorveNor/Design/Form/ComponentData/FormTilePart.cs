/*
 * Designer part that persists a chosen form id, optional input and output flow ids and a
 * date-range flag. The flow pickers stay hidden until a form id is set. BeforeRead and
 * ReadComplete bracket loading through the reading flag, which decides how the FormId setter
 * records the value. Every FormId assignment re-announces both Needs properties, so picker
 * visibility refreshes.
 */
using NorbeTix.UI.Controls;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;

namespace TorveNor.Design.Form.ComponentData
{
    public class FormTilePart : SilverPart, IBeforeRead, IReadComplete, IDateRangeAware
    {
        [WritableValue()]
        private String formid;
        [PropertyClassification(10, "Tile Form", "Input"), 
            TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(new[] { ElementType.SilverlightForm }, BehaviorTypeName = "TorveNor.ComponentData.TileFormBehavior")]
        public String FormId
        {
            get { return this.formid; }
            set 
            {
                // Outside a read, a changed id is stored and FormId is raised directly; during a
                // read, or when the value is unchanged, ChangeProperty handles it instead.
                if (!this.reading && this.formid != value)
                {
                    this.formid = value;
                    this.OnPropertyChanged("FormId");
                }
                else
                    this.ChangeProperty<String>(ref this.formid, value);
                // These are raised on every set, even for an equal value, because both Needs
                // properties derive from the stored form id.
                this.OnPropertyChanged("NeedsInputFlow");
                this.OnPropertyChanged("NeedsOutputFlow");
            
            }
        }
        
        [WritableValue()]
        private String inputFlowId;
        [BooleanPropertyHidden("NeedsInputFlow", false)]
        [PropertyClassification(20, "Input Data Flow", "Input Flow"),
        TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(new[] { ElementType.Flow }, BehaviorTypeName = "TorveNor.Design.Flow.FormInputsFlowBehavior", Actions = PickerActions.EditElement)]
        public String InputFlowId
        {
            // Reads null whenever no form id is stored, matching NeedsInputFlow, which hides the
            // picker.
            get { return this.NeedsInputFlow ? this.inputFlowId : null; }
            set { this.ChangeProperty<String>(ref this.inputFlowId, value); }
        }

        [WritableValue()]
        private String outputFlowId;
        [BooleanPropertyHidden("NeedsOutputFlow", false)]
        [PropertyClassification(20, "Output Data Flow", "Output Flow"),
        TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(new[] { ElementType.Flow }, BehaviorTypeName = "TorveNor.Design.Flow.FormOutputsFlowBehavior", Actions = PickerActions.EditElement)]
        public String OutputFlowId
        {
            // As with InputFlowId, the stored output flow id is kept while no form is chosen, but
            // it reads as null until a form id is set again.
            get { return this.NeedsOutputFlow ? this.outputFlowId : null; }
            set { this.ChangeProperty<String>(ref this.outputFlowId, value); }
        }

        [WritableValue()]
        private Boolean getDateRangeFilter;
        [PropertyClassification(20, "Respect Date Range Filter on Page", "Input")]
        public Boolean GetDateRangeFilter
        {
            get { return this.getDateRangeFilter; }
            set { this.ChangeProperty<Boolean>(ref this.getDateRangeFilter, value); }
        }
        
        public void BeforeRead()
        {
            this.reading = true;
        }

        public void ReadComplete()
        {
            this.reading = false;
        }

        [PropertyHidden()]
        public bool ShowDateRangePicker
        {
            // Mirrors GetDateRangeFilter with no storage of its own, so it changes only when that
            // flag does.
            get { return this.getDateRangeFilter; }
        }

        [PropertyHidden()]
        public Boolean NeedsInputFlow
        {
            // Based on the stored form id, which FormId's setter announces, so the picker shows
            // once a form is chosen.
            get { return !String.IsNullOrWhiteSpace(this.formid); }
        }

        [PropertyHidden()]
        public Boolean NeedsOutputFlow
        {
            get { return !String.IsNullOrWhiteSpace(this.formid); }
        }
        
       
        /// <summary>
        /// True only between BeforeRead and ReadComplete; it starts false so that sets made outside
        /// loading take the direct path in FormId.
        /// </summary>
        private Boolean reading = false;
    }
}
