/*
 * Defines the diagram tile flow behavior and registers former type names. The behavior always adds
 * a "Business Metrics" input holding a BusinessMetricCategory. When the flow's
 * InputDiagramTileExtensionData has ListenDateRange set, it also adds a "ForDates" input read from
 * the page's date-range parameter, and it declares and fills the same names so inputs stay
 * matched. On assignment it either empties an untouched start/end-only flow or swaps start and end
 * steps for diagram tile variants. The properties panel edits the flow through the nested
 * DiagramTileData wrapper, and RegisterChangedNames maps old BusinessModel type names to
 * DiagramTile ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit.InputData;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Statistics;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using NorbeTix.UI.Utilities;
using TorveNor.Design.Flow.CoreSteps.Metro;

namespace TorveNor.Design.Flow.DiagramTile
{
    public class DiagramTileFlowBehavior : DefaultFlowBehavior, IFlowBehaviorWithToolbox, IContextProviderFlowBehavior
    {

        /// <summary>
        /// Each flow gets the same shared factory from FlowEditService; the flow argument is not
        /// consulted.
        /// </summary>
        public IFlowEntityFactory GetRootToolbox(TorveNor.Design.Flow.Flow flow)
        {
            return FlowEditService.businessToolboxFactory;
        }

        #region IFlowBehavior Members

        public override string Name
        {
            get { return "Diagram Tile"; }
        }

        public override string FavoritesAndRecentKey
        {
            get { return "DiagramTile"; }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override bool ShowFlowInputs
        {
            get { return true; }
        }


        /// <summary>
        /// ForDates is put into data before base processing runs. The metric category is assigned
        /// after the base call, so it replaces any incoming value stored under "Business Metrics".
        /// </summary>
        public override void ProcessInputValues(TorveNor.Design.Flow.Flow flow, FlowStateData data)
        {
            // DateRange

            var extensionData = flow.Source?.ExtensionData as InputDiagramTileExtensionData;
            if (extensionData != null && extensionData.ListenDateRange)
            {
                // The page context id must be among the supplied inputs; without it the date range
                // cannot be looked up and ForDates is left out.
                var pageContextIdInput = data.ToDataPairs().FirstOrDefault(s => s.Name == "PageContextId");
                if (pageContextIdInput != null)
                {
                    // Asks for the "*.DateRange" parameter of that page context for the current
                    // user. A null result leaves ForDates unset.
                    var parameter = PageService.Instance.GetPageParameter(
                        UserContextHolder.GetCurrent(),
                        pageContextIdInput.OutputValue.ToString(),
                        "*.DateRange");
                    if (parameter != null)
                    {
                        // The parameter's output value is passed through unchanged;
                        // ProcessInputDeclaration declares it as ReportDateRange.
                        data.Add(new KeyValuePairDataStructure("ForDates", parameter.OutputValue));
                    }
                }
            }

            // base call
            base.ProcessInputValues(flow, data);

            // custom code
            data["Business Metrics"] = new BusinessMetricCategory();
        }

        /// <summary>
        /// Mirrors ProcessInputValues: Business Metrics is always declared and ForDates only under
        /// the same ListenDateRange condition, so declared and supplied inputs agree.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData)
        {
            // A null declaration array is treated as empty before the extra inputs are appended.
            List<DataDescription> l = new List<DataDescription>(inputData ?? new DataDescription[0]);


            l.Add(new DataDescription(typeof(BusinessMetricCategory), "Business Metrics"));

            // DateRange
            var extensionData = flow.Source?.ExtensionData as InputDiagramTileExtensionData;
            if (extensionData != null && extensionData.ListenDateRange)
            {
                l.Add(new DataDescription(typeof(ReportDateRange), "ForDates"));
            }


            return base.ProcessInputDeclaration(flow, l.ToArray());
        }



        public override void OnBehaviorAssigned(TorveNor.Design.Flow.Flow f)
        {
            base.OnBehaviorAssigned(f);

            var starts = f.GetStepsOfType(typeof(StartStep));
            var ends = f.GetStepsOfType(typeof(EndStep));
            // Exactly one start, one end, two steps in all and no links marks an untouched new
            // flow, which is emptied. Any other layout keeps its steps and only swaps the start
            // and end steps.
            if (starts.Length == 1 && ends.Length == 1 && f.Steps.Length == 2 && f.StepConnections.Length == 0)
            {
                foreach (var step in f.Steps)
                {
                    f.RemoveStep(step);
                }
            }
            else
            {
                foreach (var start in starts)
                {
                    // Each replacement keeps the original's X and Y and is added before the
                    // original is removed, so the position is carried over.
                    f.AddStep(new FlowStep
                    {
                        WrappedStep = new DiagramTileStartStep(),
                        X = start.X,
                        Y = start.Y,
                    });
                    f.RemoveStep(start);
                }

                foreach (var end in ends)
                {
                    f.AddStep(new FlowStep
                    {
                        WrappedStep = new DiagramTileEndStep(),
                        X = end.X,
                        Y = end.Y,
                    });
                    f.RemoveStep(end);
                }
            }
        }

        public override void OnLinkAdded(TorveNor.Design.Flow.Flow flow, StepConnection connection)
        {
            base.OnLinkAdded(flow, connection);
            // Set after base processing on every newly added link.
            connection.OverrideLabel = true;
        }

        public IContextProvider GetContextProvider(TorveNor.Design.Flow.Flow flow)
        {
            // The context provider reflects over a DiagramTileData wrapper, so edits in the
            // properties panel go straight into the flow.
            return new ReflectionContextProvider(new DiagramTileData(flow));
        }

        public override FlowDesignerFeature[] VisibleDesignerFeatures
        {
            get
            {
                // A new array is built on each read; this list decides which designer tools this
                // behavior shows.
                return new[]
                {
                    FlowDesignerFeature.UndoRedoButtons,
                    FlowDesignerFeature.ZoomBar,
                    FlowDesignerFeature.CreateCheckpoints,
                    FlowDesignerFeature.DataPanel,
                    FlowDesignerFeature.StepsToolbox,
                    FlowDesignerFeature.StepEditMenu,
                    FlowDesignerFeature.StepPropertiesPanel,
                    FlowDesignerFeature.StepsPanel,
                    FlowDesignerFeature.ClipboardButtons,

                    FlowDesignerFeature.StepGrouping,
                    FlowDesignerFeature.StepTemplates,
                    FlowDesignerFeature.ShowRotateAction,
                    FlowDesignerFeature.ShowGridAction,

                    // config
                    FlowDesignerFeature.FlowName,
                    FlowDesignerFeature.CloseCrossSign,

                    FlowDesignerFeature.CanMoveSteps,
                    // link config
                    FlowDesignerFeature.CanAddLinks,
                    FlowDesignerFeature.CanEditLinks,
                    FlowDesignerFeature.CanReLinkLinks,
                    FlowDesignerFeature.CanRemoveLinks,
                    FlowDesignerFeature.CanRePortLinks,
                    FlowDesignerFeature.CanReshapeLinks,
                };
            }
        }

        #endregion


        /// <summary>
        /// Adapter exposing selected flow properties to reflection. Each property reads and writes
        /// the wrapped flow directly, and the PropertyClassification numbers set the order within
        /// the "Setup" group.
        /// </summary>
        class DiagramTileData
        {
            Flow f;

            public DiagramTileData(Flow f)
            {
                this.f = f;
            }

            [DataDesignerEditor("Diagram Tile Inputs", false, false, null)]
            [PropertyClassification(10, "Diagram Tile Inputs", new[] { "Setup" })]
            public DataDesignerSurface InputDataSurface
            {
                get { return f.InputDataSurface; }
                set { f.InputDataSurface = value; }
            }

            [PropertyClassification(20, "Background Color", new[] { "Setup" })]
            public DesignerColor FlowDesignerBackground
            {
                get { return f.FlowDesignerBackground; }
                set { f.FlowDesignerBackground = value; }
            }

            [PropertyClassification(30, "Links Color", new[] { "Setup" })]
            public DesignerColor FlowLinkColor
            {
                get { return f.FlowLinkColor; }
                set { f.FlowLinkColor = value; }
            }

            [PropertyClassification(40, "Node Labels", new[] { "Setup" })]
            public FlowLabelAttributes FlowDesignerNodeLabels
            {
                get { return f.FlowDesignerNodeLabels; }
                set { f.FlowDesignerNodeLabels = value; }
            }

            [PropertyClassification(50, "Link Labels", new[] { "Setup" })]
            public FlowLabelAttributes FlowDesignerLinkLabels
            {
                get { return f.FlowDesignerLinkLabels; }
                set { f.FlowDesignerLinkLabels = value; }
            }

            [PropertyClassification(60, "Link Line Type", new[] { "Setup" })]
            public FlowLinkLineType FlowLinkLineType
            {
                get { return f.FlowLinkLineType; }
                set { f.FlowLinkLineType = value; }
            }

            [PropertyClassification(70, "Jump Lines", new[] { "Setup" })]
            public FlowBooleanSetting FlowLinkJumpLines
            {
                get { return f.FlowLinkJumpLines; }
                set { f.FlowLinkJumpLines = value; }
            }

            [PropertyClassification(80, "Avoid Nodes", new[] { "Setup" })]
            public FlowBooleanSetting FlowLinkAvoidNodes
            {
                get { return f.FlowLinkAvoidNodes; }
                set { f.FlowLinkAvoidNodes = value; }
            }

            [PropertyClassification(100, "Setup Desired Size", new[] { "Setup" })]
            public bool SetupDesiredSize
            {
                // Maps to the flow's HasDesiredSize; DesiredWidth and DesiredHeight have their
                // visibility tied to this value through PropertyHiddenByValue.
                get { return f.HasDesiredSize; }
                set { f.HasDesiredSize = value; }
            }
            [PropertyClassification(110, "Desired Width", new[] { "Setup" })]
            [PropertyHiddenByValue("SetupDesiredSize", true, false)]
            public int DesiredWidth
            {
                get { return f.DesiredWidth; }
                set { f.DesiredWidth = value; }
            }
            [PropertyClassification(120, "Desired Height", new[] { "Setup" })]
            [PropertyHiddenByValue("SetupDesiredSize", true, false)]
            public int DesiredHeight
            {
                get { return f.DesiredHeight; }
                set { f.DesiredHeight = value; }
            }
        }

    }

    /// <summary>
    /// At initialization, fills DataCaches.RenamedTypes with former full type names as keys and
    /// their replacement names as values. Assigning through the indexer overwrites any existing
    /// entry for the same key.
    /// </summary>
    internal class RegisterChangedNames : IInitializable
    {
        public void Initialize()
        {
            DataCaches.RenamedTypes["TorveNor.Design.Flow.BusinessModel.BusinessModelFlowBehavior"] =
                "TorveNor.Design.Flow.DiagramTile.DiagramTileFlowBehavior";

            DataCaches.RenamedTypes["TorveNor.Design.Flow.BusinessModel.FlowExecutionBusinesModelFlowBehavior"] =
                "TorveNor.Design.Flow.DiagramTile.FlowExecutionDiagramTileFlowBehavior";

            DataCaches.RenamedTypes["TorveNor.Design.Flow.BusinessModel.BusinessStartStep"] =
                "TorveNor.Design.Flow.DiagramTile.DiagramTileStartStep";

            DataCaches.RenamedTypes["TorveNor.Design.Flow.BusinessModel.BusinessEndStep"] =
                "TorveNor.Design.Flow.DiagramTile.DiagramTileEndStep";

            DataCaches.RenamedTypes["Silverdark.Components.Page.BusinessModelViewPart"] =
                "Silverdark.Components.Page.DiagramTileViewPart";

            DataCaches.RenamedTypes["Silverdark.Components.Page.BusinessModelViewPart"] =
                "Silverdark.Components.Page.DiagramTileViewPart";

            DataCaches.RenamedTypes[
                    "TorveNor.Design.Flow.BusinessModel.InputBusinessModelFlowBehavior"] =
                "TorveNor.Design.Flow.DiagramTile.InputDiagramTileFlowBehavior";
        }
    }
}
