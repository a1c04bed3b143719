/*
 * Runs an OData function that is bound to a singleton, or to one entity of an entity set, through
 * the client assembly generated for a service reference, mostly by reflection. InputData and
 * OutcomeScenarios describe the step at design time by finding the entity type and the bound
 * function, and any lookup miss or exception yields an empty array. Run resolves the same metadata
 * again. It creates the container, takes the singleton or narrows the entity set by key values
 * from the input, loads the entity, invokes the function with inputs matched by name, and returns
 * its value as "Result" or "Results". GetValidationIssues reports Fatal issues when the entity
 * type or the function cannot be found.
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

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    [Writable]
    public class CallODataBoundFunctionStep : BaseODataStep, ISyncStep, IDataConsumer, IValidationSource
    {
        /// <summary>
        /// Chooses a singleton target, which needs no key inputs, or an entity set target, where
        /// the key properties become extra inputs and Run selects one entity by them.
        /// </summary>
        [WritableValue]
        private bool isSingleton;

        [WritableValue]
        private string functionName;

        /// <summary>
        /// Falls back to an empty string when no function name is set, as after the parameterless
        /// constructor.
        /// </summary>
        public override string StepName => functionName ?? "";

        public CallODataBoundFunctionStep() : base() { }

        public CallODataBoundFunctionStep(string serviceRefId, string entitySetName, string functionName, bool isSingleton) : base(serviceRefId, entitySetName)
        {
            this.functionName = functionName;
            this.isSingleton = isSingleton;
        }

        /// <summary>
        /// Function parameters come first, then key properties for entity set targets; an entity
        /// set whose type has no keys yields no inputs at all, the same case in which Run throws.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                try
                {
                    var entityType = FindEntityType();
                    if (entityType == null) return new DataDescription[0];
                    var functionObj = ODataUtility.FindBoundFunction(entityType, functionName);
                    if (functionObj == null)
                    {
                        return new DataDescription[0];
                    }
                    var datas = new List<DataDescription>(ODataUtility.GetInputDataDescriptionsFromFunction(functionObj));
                    if (!isSingleton)
                    {
                        // if this is an entity set function we'll have the additional key variables in there
                        var props = ODataUtility.FindKeysOfEntityType(entityType);
                        if (props.Length == 0) return new DataDescription[0];
                        datas.AddRange(props.Select(k => new DataDescription(k.PropertyType, k.Name)));
                    }
                    return datas.ToArray();
                }
                catch
                {
                    return new DataDescription[0];
                }
            }
        }

        /// <summary>
        /// Holds at most one scenario, Success, which carries the function's output description
        /// only when the function has one.
        /// </summary>
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                try
                {
                    var entityType = FindEntityType();
                    if (entityType == null) return new OutcomeScenarioData[0];
                    var functionObj = ODataUtility.FindBoundFunction(entityType, functionName);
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

        private string SetOrSingleton => isSingleton ? "singleton" : "entity set";

        public ResultData Run(StepStartData data)
        {
            var asm = ServiceRef.GetAssembly();

            // find the entity set or singleton
            var esInfo = ODataUtility.FindEntitySetInAssembly(asm, EntitySetName);
            var entityType = esInfo?.GetEntityType();
            // Singletons and entity sets are both found through FindEntitySetInAssembly;
            // SetOrSingleton only changes the wording of the message.
            if (entityType == null) throw new LoggedException($"No {this.SetOrSingleton} named '{EntitySetName}' found on {ServiceRef.EntityName}");

            // find the container
            var containerType = ODataUtility.FindContainerType(asm, true);
            var dataService = CreateContainer(containerType);

            object typedEntitySet;
            if (isSingleton)
            {
                // The singleton property value is used as it is, with no key filtering.
                typedEntitySet = esInfo.Property.GetValue(dataService);
            }
            else
            {
                // find the key property values in data
                var keyProps = ODataUtility.FindKeysOfEntityType(entityType);
                if (keyProps.Length == 0) throw new LoggedException($"No keys found on entity type {entityType.FullName}");
                // A key counts as missing when it is absent or null, e.g. with keys Id and Code
                // and input {Id: 5, Code: null} the message lists "Code".
                var missingKeys = keyProps.Where(k => !data.Data.ContainsKey(k.Name) || data.Data[k.Name] == null).ToArray();
                if (missingKeys.Length > 0) throw new LoggedException($"The following required key values were not found: {string.Join(", ", missingKeys.Select(k => k.Name))}");

                // find the entity set typed property
                var entityObj = esInfo.Property.GetValue(dataService);
                // The pattern match also binds the set as DataServiceQuery, the form passed on to
                // ByKey below.
                if (entityObj is not Microsoft.OData.Client.DataServiceQuery typedEntityObj) throw new LoggedException($"Couldn't find entity set '{EntitySetName}' on type {containerType.FullName}");

                // find the extension method to filter on the key
                var extMethod = asm.GetTypes()
                    .First(x => x.Name == "ExtensionMethods")
                    .GetMethod("ByKey", new[] { esInfo.Property.PropertyType, typeof(Dictionary<string, object>) });
                // ByKey is matched on the generated ExtensionMethods type by exact parameter
                // types, the entity set property type and Dictionary<string, object>; if the
                // assembly has no ExtensionMethods type, First throws before this check is
                // reached.
                if (extMethod == null) throw new LoggedException($"Couldn't filter by key for {EntitySetName}");

                // invoke the extension method
                var keys = new Dictionary<string, object>();
                foreach (var key in keyProps)
                {
                    keys[key.Name] = data.Data[key.Name];
                }
                // The target is null because ByKey is static, and the set goes in as its first
                // argument; the result is the single-entity query read below.
                typedEntitySet = extMethod.Invoke(null, new object[] { typedEntityObj, keys });
            }

            // get the singleton
            if (typedEntitySet == null) throw new LoggedException($"Couldn't find {this.SetOrSingleton} '{EntitySetName}' on type {containerType.FullName}");

            // get the instance of the singleton
            var getValueMethod = typedEntitySet.GetType().GetMethod("GetValue");
            // GetValue is found by name on whatever runtime type the singleton property or ByKey
            // returned, and its call loads the entity from the service.
            var typedEntity = getValueMethod.Invoke(typedEntitySet, null);
            if (typedEntity == null) throw new LoggedException("Entity does not exist on service");

            // find the function on the entity
            var functionObj = ODataUtility.FindBoundFunction(entityType, functionName);
            // The function is found on the entity type, and invoked below on the loaded entity
            // instance.
            if (functionObj == null) throw new LoggedException($"Function '{functionName}' not found");

            // build parameters
            var functionArgs = ODataUtility.GetInputDataDescriptionsFromFunction(functionObj);
            // Unlike keys, inputs only have to be present, so a null value is passed on to the
            // function as it is.
            var missingData = functionArgs.Where(dd => !data.Data.ContainsKey(dd.Name)).ToArray();
            if (missingData.Length > 0) throw new LoggedException($"The following required inputs were not found: {string.Join(", ", missingData.Select(dd => dd.Name))}");
            var funcArgs = functionArgs.Select(dd => data.Data[dd.Name]).ToArray();

            // call function
            var invokeResults = functionObj.Invoke(typedEntity, funcArgs);

            // A null output description means nothing is returned to the flow; otherwise IsList
            // decides between a collection and a single value.
            var outputLike = ODataUtility.GetOutputDataDescriptionTypeFromFunction(functionObj);

            // execute bound function
            var executeMethod = invokeResults.GetType().GetMethod(outputLike == null || outputLike.IsList ? "Execute" : "GetValue");
            // Execute serves collections and functions with no described output, GetValue single
            // values; e.g. a function returning one integer goes through GetValue.
            var result = executeMethod.Invoke(invokeResults, null);
            // array-ize if not already
            if (result is Microsoft.OData.Client.QueryOperationResponse)
            {
                // A collection response is copied into an object[], so the flow gets plain items
                // rather than the response object.
                result = ((System.Collections.IEnumerable)result).Cast<object>().ToArray();
            }

            // With no described output, the value from Execute is dropped and only the outcome
            // name is returned.
            if (outputLike == null) return new ResultData("Success");
            return new ResultData("Success", new[]
            {
                new DataPair(outputLike.IsList ? "Results" : "Result", result)
            });
        }

        /// <summary>
        /// Only the entity type and the function are checked here; key and input values are checked
        /// only in Run.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<ValidationIssue>();
            var entityType = FindEntityType();
            if (entityType == null)
            {
                issues.Add(new ValidationIssue(this, "Entity type not found", "", BreakLevel.Fatal));
                return issues.ToArray();
            }
            var functionObj = ODataUtility.FindBoundFunction(entityType, functionName);
            if (functionObj == null)
            {
                issues.Add(new ValidationIssue(this, $"Function '{functionName}' not found on entity type", "", BreakLevel.Fatal));
            }
            return issues.ToArray();
        }
    }
}
