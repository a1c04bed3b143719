/*
 * Configures a diagram tile part that shows a chosen flow, with an optional input data flow,
 * optional date range filtering, and display settings for margins, scale and alignment. The
 * WritableValue attributes sit on the private fields, while the public properties carry the
 * designer attributes and send writes through the inherited ChangeProperty. NeedsInputFlow is
 * computed from flowId. For that reason FlowId's setter also raises NeedsInputFlow, and the
 * InputFlowId getter hides the stored input flow whenever no flow is chosen.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.ProcessHistory;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Page;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace Welnotec.Components.Page
{
    public sealed class DiagramTileViewPart : SilverPart, IDateRangeAware
    {
        [WritableValue]
        string flowId;
        [WritableValue]
        string handlerName;
        [WritableValue]
        string inputFlowId;
        [WritableValue]
        bool getDateRangeFilter;
        /// <summary>
        /// Defaults are margins of 20, Uniform scale, centered horizontally and top-aligned
        /// vertically; they apply until a setter replaces them.
        /// </summary>
        [WritableValue]
        int margins = 20;
        [WritableValue]
        DiagramTileScale scale = DiagramTileScale.Uniform;
        [WritableValue]
        DiagramTileHorizontalAlign hAlign = DiagramTileHorizontalAlign.Center;
        [WritableValue]
        DiagramTileVerticalAlign vAlign = DiagramTileVerticalAlign.Top;

        public DiagramTileViewPart()
        {
            // Sets the part's type to Results on construction, before any property is assigned.
            SilverPartType = SilverPartType.Results;
        }
        
        [PropertyClassification(10, "Diagram Tile Flow", new string[] { "Diagram Tile" })]
        [ElementRegistrationPickerEditor(ElementType.FlowStep, BehaviorTypeName = "TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior")]
        public string FlowId
        {
            get
            {
                return flowId;
            }
            set
            {
                ChangeProperty(ref flowId, value, "FlowId");
                // Raised after ChangeProperty because NeedsInputFlow has no setter of its own;
                // without it, listeners of NeedsInputFlow would not learn that its value may have
                // changed.
                OnPropertyChanged("NeedsInputFlow");
            }
        }
        
        [BooleanPropertyHidden("NeedsInputFlow", false)]
        [PropertyClassification(20, "Input Data Flow", new string[] { "Diagram Tile" })]
        [ElementRegistrationPickerEditor(ElementType.FlowStep, BehaviorTypeName = "TorveNor.Design.Flow.DiagramTile.InputDiagramTileFlowBehavior", Actions = TorveNor.Design.Properties.Attributes.PickerActions.EditCurrentEntity)]
        public string InputFlowId
        {
            get
            {
                // Returns null whenever NeedsInputFlow is false. NeedsInputFlow is itself computed
                // from the stored flow id.
                if (!NeedsInputFlow)
                    return null;
                else
                    return inputFlowId;
            }
            set
            {
                // The value is kept even while NeedsInputFlow is false, so clearing FlowId and
                // then setting it again brings the earlier input flow id back through the getter.
                ChangeProperty(ref inputFlowId, value, "InputFlowId");
            }
        }

        [PropertyClassification(20, "Respect Date Range Filter on Page", new string[] { "Diagram Tile" })]
        public bool GetDateRangeFilter
        {
            get
            {
                return getDateRangeFilter;
            }
            set
            {
                // ShowDateRangePicker reads this same field, so its value follows this property.
                ChangeProperty(ref getDateRangeFilter, value, "GetDateRangeFilter");
            }
        }

        [PropertyClassification(5, "Margins", new string[] { "Display" })]
        public int Margins
        {
            get
            {
                return margins;
            }
            set
            {
                ChangeProperty(ref margins, value, "Margins");
            }
        }

        [PropertyClassification(10, "Scale Mode", new string[] { "Display" })]
        public DiagramTileScale Scale
        {
            get
            {
                return scale;
            }
            set
            {
                ChangeProperty(ref scale, value, "Scale");
            }
        }
        
        /// <summary>
        /// Both alignment properties carry the same PropertyHiddenByValue condition, Scale equal to
        /// UniformToFill.
        /// </summary>
        [PropertyClassification(20, "Vertical Position", new string[] { "Display" })]
        [PropertyHiddenByValue("Scale", DiagramTileScale.UniformToFill, true)]
        public DiagramTileVerticalAlign VerticalAlign
        {
            get
            {
                return vAlign;
            }
            set
            {
                ChangeProperty(ref vAlign, value, "VerticalAlign");
            }
        }

        [PropertyClassification(30, "Horizontal Position", new string[] { "Display" })]
        [PropertyHiddenByValue("Scale", DiagramTileScale.UniformToFill, true)]
        public DiagramTileHorizontalAlign HorizontalAlign
        {
            get
            {
                return hAlign;
            }
            set
            {
                ChangeProperty(ref hAlign, value, "HorizontalAlign");
            }
        }

        [PropertyHidden]
        public bool ShowDateRangePicker
        {
            get
            {
                return getDateRangeFilter;
            }
        }

        [PropertyHidden]
        public bool NeedsInputFlow
        {
            get
            {
                // Example: a flowId that is null, empty or "   " gives false; any flowId
                // containing a non-space character gives true.
                return !string.IsNullOrWhiteSpace(flowId);
            }
        }
    }
}
