/*
 * Defines a flow step that runs another flow and returns the last instruction that flow produced.
 * The chosen flow's inputs become this step's inputs. Each name in OutputInstructionTypes becomes
 * an outcome whose data type is looked up by simple name among the types found for
 * FlowExecutionStateInstruction. Run starts the flow with the step's start data. It accepts the
 * last instruction only when that instruction's type name is among the selected names, and uses
 * that name as both the outcome and the result key.
 */
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.Design.Flow;


namespace TorveNor.Design.Flow.Service.Execution
{
    [ShapeImageAndColorProvider(null, "flow step images|flow.svg")]
    [AutoRegisterStep("Run Flow w/ Instruction Return", "Designer Entities", "Flows", "Advanced")]
    [Writable]
    public class StartFlowAndReturnInstruction : ISyncStep, IDataProducer, IFlowEntity, IDataConsumer, IStepWithDefaultShapeSettings
    {
        [WritableValue]
        private string flowId;

        [PropertyClassification("Setup")]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow })]
        public string FlowId { get { return flowId; } set { flowId = value; } }

        /// <summary>
        /// Entries are simple type names, not full names. Run and OutcomeScenarios both match on
        /// Type.Name.
        /// </summary>
        [WritableValue]
        private string[] outputInstructionTypes = new string[] { typeof(CustomFormInstruction).Name, typeof(NextFormInSessionInstruction).Name };

        [PropertyClassification("Setup")]
        public string[] OutputInstructionTypes { get { return outputInstructionTypes; } set { outputInstructionTypes = value; } }

        /// <summary>
        /// The type search runs again on every access, so OutcomeScenarios repeats it once per
        /// selected name.
        /// </summary>
        [PropertyHidden]
        private Type[] AllTypes { get { return TypeUtilities.FindAllPublicTypes(typeof(FlowExecutionStateInstruction), true, false); } }

        private string[] AllTypeNames { get { return AllTypes.Select(at => at.Name).ToArray(); } }


        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // If a name matches no type, FirstOrDefault yields null and the DataDescription is
                // built with a null type. With the defaults, this produces two outcomes, named
                // CustomFormInstruction and NextFormInSessionInstruction.
                return outputInstructionTypes.Select(t => new OutcomeScenarioData(t, new DataDescription(AllTypes.FirstOrDefault(theType => theType.Name == t), t))).ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            // Each run gets a fresh GUID as its tracking id, and the started flow's state is built
            // from this step's start data.
            PrimaryFlowTrackingData trackingData = FlowEngine.Start(FlowEngine.GetFlow(flowId), new FlowStateData(data), false, Guid.NewGuid().ToString());
            // A flow that ends without an instruction makes the step throw instead of returning an
            // empty result.
            if (trackingData.GetLastInstruction() == null)
            {
                throw new LoggedException("No instruction was returned");
            }
            // For example, with the defaults a flow ending in NextFormInSessionInstruction passes,
            // while any other instruction type throws here.
            if (!outputInstructionTypes.Contains(trackingData.GetLastInstruction().GetType().Name))
            {
                throw new LoggedException("Output is of type " + trackingData.GetLastInstruction().GetType().Name + " but this type was not selected to be returned");
            }
            return new ResultData(trackingData.GetLastInstruction().GetType().Name,
                new System.Collections.Generic.KeyValuePair<string, object>(trackingData.GetLastInstruction().GetType().Name, trackingData.GetLastInstruction()));
        }

        public Mapping.DataDescription[] InputData
        {
            get 
            {
                // A missing flow id or an unknown flow gives an empty input list rather than an
                // error.
                if (string.IsNullOrEmpty(flowId))
                {
                    return new DataDescription[0];
                }
                Flow flow = FlowEngine.GetFlow(flowId);
                if (flow == null)
                {
                    return new DataDescription[0];
                }
                return flow.InputData; 
            }
        }

        public FlowStepShapeSettings DefaultShapeSettings => BaseLinkedFlowStep.CreateFlowShape(false);
    }
}
