/*
 * Configures a flow that runs after an intercepted service method and can replace its result. When
 * the behavior is assigned, it makes sure the flow has a start step and end steps with the
 * outcomes "Intercept" and "Do Not Intercept", which are the names
 * ServiceMethodInterceptor.AfterInvoke checks. The flow's inputs and the Intercept outcome's data
 * are not declared by the user; they are derived by reflection from the target method.
 * GetMethodInfo finds that method through the flow's ElementRegistration, its folder's service
 * type and the stored AspectFlowInterceptorData method name, fetching from the ORM each time. If
 * the method cannot be resolved, inputs and outputs come back empty.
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
    public class AfterServiceInterceptorFlowBehavior : DefaultFlowBehavior
    {
        public override bool IsUserSettable => false;
        public override bool IncludeInRecentResults => false;
        public override string Name => "After Service Interceptor Flow";
        /// <summary>
        /// Static, so one instance serves every flow that uses this behavior.
        /// </summary>
        private static DynamicORM orm = new DynamicORM();
        private static Log log = new Log("Aspect Interceptor");

        public override void OnBehaviorAssigned(Flow f)
        {
            // A start step is added only when the flow has none, so assigning the behavior again
            // does not duplicate it.
            FlowStep[] startStep = f.GetStepsOfType(typeof(StartStep));
            if (startStep == null || startStep.Length == 0)
            {
                f.AddStep(new FlowStep(new StartStep { }) { X = 100, Y = 100 });
            }

            FlowStep[] endSteps = f.GetStepsOfType(typeof(EndStep));

            // Computed before any step is added, from the method's return type; if the method
            // cannot be resolved this is an empty array and the new Intercept step gets no input
            // definitions.
            var generatedOutput = GetOutputForFlow(f).Select(d => new EndStepDataDescription { Name = d.Name, Type = d.Type, IsArray = d.IsList }).ToArray();
            if (endSteps != null)
            {
                // Existing end steps are matched by outcome name, so a flow that already has an
                // "Intercept" end step keeps it and its definitions untouched.
                if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == "Intercept"))
                {
                    var outputStep = new IntereceptorEndStep();
                    f.AddStep(new FlowStep(outputStep) { Name = "Intercept", X = 500, Y = 100 });
                    // The Intercept step's inputs mirror the method's return type so the flow can
                    // hand back a replacement as its "Output"; AfterInvoke reads only the first
                    // result entry.
                    outputStep.InputDataDefinitions = generatedOutput;
                    outputStep.OutcomeName = "Intercept";
                }
            }
             if (endSteps != null)
            {
                if (!endSteps.Any(s => (s.WrappedStep as EndStep).OutcomeName == "Do Not Intercept"))
                {
                    // Ending on this outcome carries no data, and AfterInvoke leaves the service
                    // result unchanged.
                    f.AddStep(new FlowStep(new EndStep("Do Not Intercept")) { Name = "Do Not Intercept", X = 500, Y = 200 });
                }
            }
            base.OnBehaviorAssigned(f);
        }

        /// <summary>
        /// Returns false because the inputs come from ProcessInputDeclaration rather than from a
        /// declaration on the flow.
        /// </summary>
        public override bool ShowFlowInputData(Flow f)
        {
            return false;
        }

        /// <summary>
        /// Resolves the method from the flow's registration, its folder's service type and the
        /// stored method name. It returns null and logs a warning when the registration or folder
        /// is missing or the folder behavior does not match. For overloaded names the first public
        /// method with that name is used.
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
            // The service type comes from the folder, not from ServiceInterfaceName, so moving the
            // flow to another service folder changes which method is resolved.
            var serviceType = (folder.GetFolderBehavior() as AbstractServiceMethodFolderBehavior).GetServiceType();
            var methodName = elementRegistration.GetExtensionData<AspectFlowInterceptorData>().MethodName;
            var methodInfo = serviceType.GetMethods().FirstOrDefault(m => m.Name == methodName);
            return methodInfo;
            
        }

        /// <summary>
        /// Outcome names must match the end steps added in OnBehaviorAssigned; Intercept carries
        /// the return-type description, Do Not Intercept carries nothing.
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
                // Example: a method returning Customer[] yields one description named "Output"
                // with the list flag set from IsArray and its type taken from GetInnerType.
                dataDescriptions.Add(new DataDescription(new QuameVex(methodInfo.ReturnType.GetInnerType()), "Output", methodInfo.ReturnType.IsArray, false, false));
            }
            return dataDescriptions;

        }

        public override ValidationIssue[] RunFlowValidation(Flow f)
        {
            // Fills the Intercept step's definitions once. A step whose IsSetup is false, such as
            // one just added by OnBehaviorAssigned, has them regenerated and is then flagged so
            // later validations leave them alone.
            FlowStep[] endSteps = f.GetStepsOfType(typeof(IntereceptorEndStep));
            if (endSteps != null)
            {
                if(endSteps.Any(s => (s.WrappedStep as IntereceptorEndStep).OutcomeName == "Intercept"))
                {
                    var outputStep = endSteps.FirstOrDefault(es => (es.WrappedStep as IntereceptorEndStep).OutcomeName == "Intercept").WrappedStep as IntereceptorEndStep;
                    if(outputStep != null && !outputStep.IsSetup)
                    {
                        // Set before regenerating, so even an empty result from an unresolved
                        // method marks the step as set up, and it is not retried.
                        outputStep.IsSetup = true;
                        var generatedOutput = GetOutputForFlow(f).Select(d => new EndStepDataDescription { Name = d.Name, Type = d.Type, IsArray = d.IsList }).ToArray();
                        outputStep.InputDataDefinitions = generatedOutput;
                    }
                }
            }
            return base.RunFlowValidation(f);
        }

        /// <summary>
        /// inputData is ignored; the declaration is rebuilt each time from the method's parameters
        /// in order, plus a trailing "ServiceMethodResult" entry.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            var methodInfo = GetMethodInfo(flow);
            if(methodInfo != null)
            {
                foreach (var p in methodInfo.GetParameters())
                {
                    // Each input takes the reflected parameter name, because
                    // ServiceMethodInterceptor passes call arguments keyed by each argument's
                    // Name.
                    dataDescriptions.Add(new DataDescription(new QuameVex(p.ParameterType.GetInnerType()), p.Name, p.ParameterType.IsArray, false, false));
                }


                if (methodInfo.ReturnType != null)
                {
                    // Named to match the key AfterInvoke adds when the service method returned a
                    // non-null value; for a null result this input receives nothing.
                    dataDescriptions.Add(new DataDescription(new QuameVex(methodInfo.ReturnType.GetInnerType()), "ServiceMethodResult", methodInfo.ReturnType.IsArray, false, false));
                }
            }
            return dataDescriptions.ToArray();

        }
    }
}
