/*
 * Configures a flow that runs before an intercepted service method and can short-circuit it. On
 * assignment it ensures a start step and end steps with the outcomes "Intercept" and "Do Not
 * Intercept", matching what ServiceMethodInterceptor.BeforeInvoke checks. The inputs are the
 * target method's parameters, and the Intercept outcome carries one value typed like the return
 * type. Both are derived by reflection from the method that GetMethodInfo resolves through the
 * flow's registration and folder. Unlike the after variant, this flow never receives the method's
 * result.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.AOP.AspectInterceptor
{
    public class BeforeServiceInterceptorFlowBehavior : DefaultFlowBehavior
    {
        public override bool IsUserSettable => false;
        public override bool IncludeInRecentResults => false;
        public override string Name => "Before Service Interceptor Flow";
        private static DynamicORM orm = new DynamicORM();
        private static Log log = new Log("Aspect Interceptor");

        public override void OnBehaviorAssigned(Flow f)
        {
            FlowStep[] startStep = f.GetStepsOfType(typeof(StartStep));
            // A start step is added only when none exists, so reassigning the behavior does not
            // duplicate it.
            if (startStep == null || startStep.Length == 0)
            {
                f.AddStep(new FlowStep(new StartStep { }) { X = 100, Y = 100 });
            }

            FlowStep[] endSteps = f.GetStepsOfType(typeof(EndStep));

            // Empty when the method cannot be resolved, which leaves the new Intercept step
            // without definitions until RunFlowValidation regenerates them.
            var generatedOutput = GetOutputForFlow(f).Select(d => new EndStepDataDescription { Name = d.Name, Type = d.Type, IsArray = d.IsList }).ToArray();
            if (endSteps != null)
            {
                if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == "Intercept"))
                {
                    var outputStep = new IntereceptorEndStep();
                    f.AddStep(new FlowStep(outputStep) { Name = "Intercept", X = 500, Y = 100 });
                    // A value returned through this step becomes the call's result; BeforeInvoke
                    // uses only the first result entry.
                    outputStep.InputDataDefinitions = generatedOutput;
                    outputStep.OutcomeName = "Intercept";
                }
            }
             if (endSteps != null)
            {
                if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == "Do Not Intercept"))
                {
                    // Ending here makes BeforeInvoke move on to the next matching flow, or to its
                    // default instructions.
                    f.AddStep(new FlowStep(new EndStep("Do Not Intercept")) { Name = "Do Not Intercept", X = 500, Y = 200 });
                }
            }
            base.OnBehaviorAssigned(f);
        }

        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        /// <summary>
        /// Returns null and logs a warning when the registration or folder is missing or the
        /// folder's behavior is not an AbstractServiceMethodFolderBehavior; with overloads, the
        /// first public method of the stored name wins, and parameters come from that overload.
        /// </summary>
        private MethodInfo GetMethodInfo(Flow f)
        {
            
            // The flow's Id is used as the ElementRegistration key.
            var elementRegistration = orm.Fetch(typeof(ElementRegistration), f.Id, false, false) as ElementRegistration;
            if (elementRegistration == null)
            {
                log.Warn("could not find flow " + f.Id);
                return null;
            }

            var folder = orm.Fetch(typeof(Folder), elementRegistration.EntityFolderID, false, false) as Folder;
            if (folder == null)
            {
                log.Warn("could not find folder " + elementRegistration.EntityFolderID);
                return null;
            }
            if (!(folder.GetFolderBehavior() is AbstractServiceMethodFolderBehavior))
            {
                log.Warn("flow is in a folder with wrong folder behavior ");
                return null;
            }
            var serviceType = (folder.GetFolderBehavior() as AbstractServiceMethodFolderBehavior).GetServiceType();
            // The name comes from the extension data while the type comes from the folder; a name
            // absent from that type yields null.
            var methodName = elementRegistration.GetExtensionData<AspectFlowInterceptorData>().MethodName;
            var methodInfo = serviceType.GetMethods().FirstOrDefault(m => m.Name == methodName);
            return methodInfo;
            
        }

        /// <summary>
        /// Outcome names match the end steps added on assignment and the strings BeforeInvoke
        /// compares.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(Flow f)
        {
           
            var parms = GetOutputForFlow(f);
            return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData("Do Not Intercept"),
                    new OutcomeScenarioData("Intercept", parms.ToArray()),
                };
        }

        private List<DataDescription> GetOutputForFlow(Flow f)
        {
            var dataDescriptions = new List<DataDescription>();
            var methodInfo = GetMethodInfo(f);
            if(methodInfo != null && methodInfo.ReturnType != null)
            {
                // Example: a method returning int gives one "Output" description without the list
                // flag; a string[] return sets the flag through IsArray.
                dataDescriptions.Add(new DataDescription(new QuameVex(methodInfo.ReturnType.GetInnerType()), "Output", methodInfo.ReturnType.IsArray, false, false));
            }
            return dataDescriptions;

        }

        public override ValidationIssue[] RunFlowValidation(Flow f)
        {
            // Regenerates the Intercept step's definitions once per step, guarded by IsSetup.
            FlowStep[] endSteps = f.GetStepsOfType(typeof(IntereceptorEndStep));
            if (endSteps != null)
            {
                if(endSteps.Any(s => (s.WrappedStep as IntereceptorEndStep).OutcomeName == "Intercept"))
                {
                    var outputStep = endSteps.FirstOrDefault(es => (es.WrappedStep as IntereceptorEndStep).OutcomeName == "Intercept").WrappedStep as IntereceptorEndStep;
                    if(outputStep != null && !outputStep.IsSetup)
                    {
                        // Flagged before regenerating, so a step whose method could not be
                        // resolved keeps empty definitions and is not retried by later
                        // validations.
                        outputStep.IsSetup = true;
                        var generatedOutput = GetOutputForFlow(f).Select(d => new EndStepDataDescription { Name = d.Name, Type = d.Type, IsArray = d.IsList }).ToArray();
                        outputStep.InputDataDefinitions = generatedOutput;
                    }
                }
            }
            return base.RunFlowValidation(f);
        }

        /// <summary>
        /// inputData is ignored; the inputs are rebuilt from the method's parameters in order, one
        /// per parameter, and an unresolved method gives an empty array.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            var methodInfo = GetMethodInfo(flow);
            if(methodInfo != null)
            {
                foreach (var p in methodInfo.GetParameters())
                {
                    // Names match the reflected parameter names because BeforeInvoke passes
                    // arguments keyed by each argument's Name.
                    dataDescriptions.Add(new DataDescription(new QuameVex(p.ParameterType.GetInnerType()), p.Name, p.ParameterType.IsArray, false, false));
                }
            }
            return dataDescriptions.ToArray();

        }
    }
}
