/*
 * Reflection-based flow steps for working with arbitrary objects. ObjectSteps exposes equality and
 * null tests as rule steps, and ObjectStepsAdvanced offers type-name, ToString and property
 * get/set helpers, with property listing limited to types that DataPair knows. CompareTwoObjects
 * walks the public properties of the first item's type and reports each property whose values
 * differ as a DataPair on its Done outcome.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using System;
using System.Reflection;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [EmbeddedElement()]
    [ShapeImageAndColorProvider(null, "flow step images|general.svg")]
    [AutoRegisterMethodsOnClass(true, "Data")]
    [AutoRegisterMethodsAsRuleSteps(true, "Data")]
    public class ObjectSteps
    {
        /// <summary>
        /// Two nulls are equal and exactly one null is unequal; otherwise the first value's own
        /// Equals decides, so a boxed int 1 and a boxed long 1 compare as not equal.
        /// </summary>
        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Equals")]
        public bool ObjectsAreEqual(object value1, object value2)
        {
            if (value1 == null && value2 == null)
                return true;
            if ((value1 == null) != (value2 == null))
                return false;
            return value1.Equals(value2);
        }

        [AutoRegisterMethodForMatrixRule]
        [AutoRegisterMethodAsRuleStep("Is Null")]
        public bool ObjectIsNull(object value)
        {
            return value == null;
        }
    }

    [EmbeddedElement()]
    [ShapeImageAndColorProvider(null, "flow step images|general.svg")]
    [AutoRegisterMethodsOnClass(true, "Data", "Advanced")]
    public class ObjectStepsAdvanced
    {
        /// <summary>
        /// Returns the text "null" for a null value rather than throwing, as do the two methods
        /// below.
        /// </summary>
        public string GetTypeFullName(object value)
        {
            if (value == null)
                return "null";
            return value.GetType().FullName;
        }
        public string GetTypeName(object value)
        {
            if (value == null)
                return "null";
            return value.GetType().Name;
        }

        public string GetToStringValue(object value)
        {
            if (value == null)
                return "null";
            return value.ToString();
        }

        public object GetPropertyOnObject(object target, string propertyPath)
        {
            var result = DataUtilities.GetValue(target, propertyPath, false, true);
            return result;
        }

        /// <summary>
        /// Cache of DataPair's known types, filled lazily; being ThreadStatic, each thread builds
        /// its own copy on first use.
        /// </summary>
        [ThreadStatic]
        private static Type[] dpTypes = null;

        [ExcludeMethodOnAutoRegister()]
        internal static bool IsTypeAllowed(Type t)
        {
            if (dpTypes == null)
                dpTypes = DataPair.GetKnownTypes().ToArray() ?? new Type[0];
            // The property type is reduced with GetInnerType before the lookup in the cached list.
            return dpTypes.Contains(t.GetInnerType());
        }

        /// <summary>
        /// Lists the public properties of target's runtime type whose types pass IsTypeAllowed;
        /// target must not be null.
        /// </summary>
        public string[] GetPropertyNamesOnObject(object target)
        {
            var properties = target.GetType().GetProperties();

            return properties.Where(xx => IsTypeAllowed(xx.PropertyType)).Select(x => x.Name).ToArray();
        }

        public void SetPropertyOnObject(object target, string propertyPath, object value)
        {
            if (target == null)
            {
                throw new BusinessRuleException("Target Object was null and property could not be set.");
            }
            // Primitive runtime types such as int, double or bool are rejected before the path is
            // handed to DataUtilities.SetValue.
            if (target.GetType().IsPrimitive)
            {
                throw new BusinessRuleException("You cannot set properties on a simple type.  Target Object was a simple type like string or int.");
            }
            DataUtilities.SetValue(target, propertyPath, value);
        }
    }

    [TorveNor.Design.ConfigurationStorage.Attributes.Writable()]
    [AutoRegisterStep("Compare Two Objects", "Data", "Advanced")]
    public class CompareTwoObjects : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDataProducer
    {
        const string PATH_OBJ_1_NULL = "Item 1 is Null";
        const string PATH_OBJ_2_NULL = "Item 2 is Null";
        const string PATH_DONE = "Done";

        const string IN_OBJ1 = "Item 1";
        const string IN_OBJ2 = "Item 2";
        const string IN_IGNORE_PROPS = "Property Names to Ignore";
        const string OUT_DATA_PAIRS = "Results";

        /// <summary>
        /// Item 1 is tested first, so when both inputs are null the outcome is "Item 1 is Null".
        /// </summary>
        public ResultData Run(StepStartData data)
        {
            object item1 = data[IN_OBJ1];
            object item2 = data[IN_OBJ2];

            if (item1 == null)
            {
                return new ResultData(PATH_OBJ_1_NULL);
            }
            else if (item2 == null)
            {
                return new ResultData(PATH_OBJ_2_NULL);
            }
            else
            {
                var differentProperties = new List<DataPair>();
                // Properties come from item1's runtime type; reading them from item2 requires
                // item2 to be of that type or derived from it, or reflection throws.
                var properties = item1.GetType().GetProperties();
                
                foreach (var property in properties)
                {
                    var item1Value = property.GetValue(item1);
                    var item2Value = property.GetValue(item2);
                    
                    // A property counts as unchanged when both values are null or equal.
                    if (object.Equals(item1Value, item2Value))
                        continue;

                    // Values are rendered through string interpolation, e.g. Name "A" against "B"
                    // becomes the pair ("Name", "A -> B"); a null side renders as empty text.
                    differentProperties.Add(new DataPair(property.Name,$"{item1Value} -> {item2Value}"));
                }

                // The results array is empty when no property differs.
                return new ResultData(PATH_DONE, new KeyValuePair<string, object>(OUT_DATA_PAIRS, differentProperties.ToArray()));
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(typeof(object), IN_OBJ1),
                    new DataDescription(typeof(object), IN_OBJ2)
                };
            }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Declares the same three path names Run can return, with the differing properties
                // carried only on Done.
                return new OutcomeScenarioData[]
                {
                    new OutcomeScenarioData(PATH_OBJ_1_NULL),
                    new OutcomeScenarioData(PATH_OBJ_2_NULL),
                    new OutcomeScenarioData(PATH_DONE,
                        new DataDescription(typeof(DataPair), OUT_DATA_PAIRS, true))
                };
            }
        }
    }
}
