/*
 * Runs an OData function that is not bound to any entity, found by name in the client assembly
 * generated for a service reference. InputData and OutcomeScenarios derive the inputs and the
 * single Success outcome from that function at design time, and return empty arrays when the
 * assembly or the function is missing or any exception occurs. Run looks the function up again,
 * creates the container, passes inputs matched by parameter name, invokes the function on the
 * container and returns its output as "Result" or "Results". GetValidationIssues reports a Fatal
 * issue when the assembly or the function is missing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    public class CallODataGlobalFunctionStep : BaseODataStep, ISyncStep, IDataConsumer, IValidationSource
    {
        [WritableValue]
        private string functionName;

        public override string StepName => functionName ?? "";

        public CallODataGlobalFunctionStep() : base() { }

        /// <summary>
        /// The entity set name is null because the function is found on the assembly, not on an
        /// entity set.
        /// </summary>
        public CallODataGlobalFunctionStep(string serviceRefId, string functionName) : base(serviceRefId, null)
        {
            this.functionName = functionName;
        }

        public DataDescription[] InputData
        {
            get
            {
                try
                {
                    var asm = FindAssembly();
                    if (asm == null) return new DataDescription[0];
                    // Looked up with false here and in validation, while Run passes true.
                    var functionObj = ODataUtility.FindUnboundFunction(asm, functionName, false);
                    if (functionObj == null)
                    {
                        return new DataDescription[0];
                    }
                    return ODataUtility.GetInputDataDescriptionsFromFunction(functionObj);
                }
                catch
                {
                    return new DataDescription[0];
                }
            }
        }

        /// <summary>
        /// Holds at most one scenario, Success, carrying the output description only when the
        /// function has one.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                try
                {
                    var asm = FindAssembly();
                    if (asm == null) return new OutcomeScenarioData[0];
                    var functionObj = ODataUtility.FindUnboundFunction(asm, functionName, false);
                    if (functionObj == null) return new OutcomeScenarioData[0];
                    var outputType = ODataUtility.GetOutputDataDescriptionTypeFromFunction(functionObj);
                    if (outputType == null) return new[] { new OutcomeScenarioData("Success") };
                    return new[] { new OutcomeScenarioData("Success", new[] { outputType }) };
                }
                catch
                {
                    return new OutcomeScenarioData[0];
                }
            }
        }

        public ResultData Run(StepStartData data)
        {
            var asm = ServiceRef.GetAssembly();
            // find the function
            var functionObj = ODataUtility.FindUnboundFunction(asm, functionName, true);

            // build parameters
            var functionArgs = ODataUtility.GetInputDataDescriptionsFromFunction(functionObj);

            // find the container
            var containerType = ODataUtility.FindContainerType(asm, true);
            var dataService = CreateContainer(containerType);

            // An input counts as present even when its value is null, e.g. input {x: null}
            // satisfies a parameter named x.
            var missingData = functionArgs.Where(dd => !data.Data.ContainsKey(dd.Name)).ToArray();
            if (missingData.Length > 0) throw new LoggedException($"The following required inputs were not found: {string.Join(", ", missingData.Select(dd => dd.Name))}");
            var funcArgs = functionArgs.Select(dd => data.Data[dd.Name]).ToArray();

            // call function
            var invokeResults = functionObj.Invoke(dataService, funcArgs);

            // The function was invoked on the container instance itself, not on a loaded entity as
            // in the bound step.
            var outputLike = ODataUtility.GetOutputDataDescriptionTypeFromFunction(functionObj);

            // execute unbound function
            var executeMethod = invokeResults.GetType().GetMethod(outputLike == null || outputLike.IsList ? "Execute" : "GetValue");
            // Execute serves list-returning and output-less functions, GetValue single values; a
            // collection response is then copied into an object[].
            var result = executeMethod.Invoke(invokeResults, null);
            // array-ize if not already
            if (result is Microsoft.OData.Client.QueryOperationResponse)
            {
                result = ((System.Collections.IEnumerable)result).Cast<object>().ToArray();
            }

            // With no described output, the executed result is dropped and only the outcome name
            // is returned.
            if (outputLike == null) return new ResultData("Success");
            return new ResultData("Success", new[]
            {
                new DataPair(outputLike.IsList ? "Results" : "Result", result)
            });
        }

        /// <summary>
        /// A missing assembly ends the checks at once, since the function cannot be looked up
        /// without it.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            var asm = FindAssembly();
            if (asm == null)
            {
                issues.Add(new ValidationIssue(this, "Assembly not found", "", BreakLevel.Fatal));
                return issues.ToArray();
            }
            var functionObj = ODataUtility.FindUnboundFunction(asm, functionName, false);
            if (functionObj == null)
            {
                issues.Add(new ValidationIssue(this, $"Function '{functionName}' not found", "", BreakLevel.Fatal));
            }
            return issues.ToArray();
        }
    }
}
