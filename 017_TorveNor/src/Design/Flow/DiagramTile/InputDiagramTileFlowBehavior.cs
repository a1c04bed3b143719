/*
 * Defines the extension data kept on element registrations for diagram tile input flows, and the
 * behavior of those flows. The extension data persists a target diagram tile id and a
 * ListenDateRange flag. The behavior reads it to add a "ForDates" input from the page's date range
 * and to shape its single "Done" outcome. That outcome's data comes from the target tile's inputs
 * when an id is set, or else from the first end step's stored inputs. Empty extension data is
 * created on validation, which also runs on assignment, and on save when none exists. The "Copy
 * Flow" action is hidden.
 */
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.StepImplementations;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.DiagramTile
{
    [ExtensionForType(typeof(ElementRegistration))]
    public class InputDiagramTileExtensionData : AbstractEntityExtensionData
    {
        /// <summary>
        /// ORMField and WritableValue mark the persisted fields; the public properties below only
        /// wrap them.
        /// </summary>
        [ORMField]
        [WritableValue]
        string _diagramTileId;

        [ORMField]
        [WritableValue]
        private bool listenDateRange = false;

        public string DiagramTileId { get { return _diagramTileId; } set { _diagramTileId = value; } }
        public bool ListenDateRange
        {
            get => listenDateRange;
            set => listenDateRange = value;
        }

        public override bool IsUserSettable => false;
    }

    public class InputDiagramTileFlowBehavior : DefaultFlowBehavior, IPlatformEntityActionFilter
    {

        #region IFlowBehavior Members

        public override string Name
        {
            get { return "Diagram Tile Input Flow"; }
        }

        public override string GetUserMessage(Flow f)
        {
            return "The end step outputs match the inputs of the diagram tile";
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }

        public override void OnBehaviorAssigned(Flow f)
        {
            base.OnBehaviorAssigned(f);
            RunFlowValidation(f);
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        /// <summary>
        /// Always declares a string FolderId input; ForDates is added under the same
        /// ListenDateRange condition used in ProcessInputValues.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> l = new List<DataDescription>(inputData ?? new DataDescription[0]);

            l.Add(new DataDescription(typeof(string), "FolderId"));

            var extensionData = flow.Source?.ExtensionData as InputDiagramTileExtensionData;
            if (extensionData != null && extensionData.ListenDateRange)
            {
                l.Add(new DataDescription(typeof(ReportDateRange), "ForDates"));
            }

            return base.ProcessInputDeclaration(flow, l.ToArray());
        }

        /// <summary>
        /// Same page date-range lookup as DiagramTileFlowBehavior, but without a Business Metrics
        /// input; ForDates is in data before the base call.
        /// </summary>
        public override void ProcessInputValues(Flow flow, FlowStateData data)
        {
            var extensionData = flow.Source?.ExtensionData as InputDiagramTileExtensionData;
            if (extensionData != null && extensionData.ListenDateRange)
            {
                var pageContextIdInput = data.ToDataPairs().FirstOrDefault(s => s.Name == "PageContextId");
                if (pageContextIdInput != null)
                {
                    var parameter = PageService.Instance.GetPageParameter(
                        UserContextHolder.GetCurrent(),
                        pageContextIdInput.OutputValue.ToString(),
                        "*.DateRange");
                    if (parameter != null)
                    {
                        data.Add(new KeyValuePairDataStructure("ForDates", parameter.OutputValue));
                    }
                }
            }

            base.ProcessInputValues(flow, data);
        }

        public override bool ConstrainFlowOutputs
        {
            get
            {
                return true;
            }
        }

        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            // Fills in only when a source exists and has no extension data at all; existing
            // extension data of any type is kept.
            if (flow.Source != null && flow.Source.ExtensionData == null)
            {
                flow.Source.ExtensionData = new InputDiagramTileExtensionData();
            }
            return base.RunFlowValidation(flow);
        }
        public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
            // Falls back to the element registration when the flow has no source. With no matching
            // extension data, the result is a plain "Done" outcome with no outputs.
            var extensionData = (f.Source ?? f.GetElementRegistration())?.ExtensionData as InputDiagramTileExtensionData;

            if (extensionData == null)
            {
                return new[] { new OutcomeScenarioData("Done") };
            }


            DataDescription[] outputs = null;
            // With a tile id, the outputs mirror that tile flow's inputs, and an unknown id leaves
            // them null. Without an id, the stored input data of the first end step is used.
            if (!string.IsNullOrEmpty(extensionData.DiagramTileId))
            {
                var flow = FlowEngine.GetFlow(extensionData.DiagramTileId);
                if (flow != null)
                {
                    outputs = flow.InputData;
                }
            }
            else
            {
                outputs = (f.GetStepsOfType(typeof(EndStep)).FirstOrDefault()?.WrappedStep as EndStep)
                    ?.GetStoredInputData();
            }




            // The outputs may still be null here when the tile or end step was not found.
            return new[] {new OutcomeScenarioData("Done", outputs)};
        }

        public override void OnFlowSave(Flow f)
        {
            base.OnFlowSave(f);
            // Runs after base saving, so a saved source always ends up with extension data.
            if (f.Source != null && f.Source.ExtensionData == null)
            {
                f.Source.ExtensionData = new InputDiagramTileExtensionData();
            }
        }
        #endregion

        #region IPlatformEntityActionFilter Members

        public bool ShowAction(IPlatformEntity entity, BaseActionType action)
        {
            // Matched by exact action name; every other action stays visible.
            if (action.Name == "Copy Flow")
                return false;
            return true;
        }

        #endregion

    }
}
