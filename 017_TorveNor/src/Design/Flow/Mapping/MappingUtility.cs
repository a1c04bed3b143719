/*
 * Resolves the values that a step's input mappings supply and coerces them to each input's native
 * type. GetInputMappingValues walks the declared inputs and picks the mapping for each. It hands
 * each one to GetInputMappingValue, which asks the mapping for a raw value, resolves any
 * AbstractDataReference through GetValue and converts the result with DoConversion. DoConversion
 * recurses element by element for arrays, and it wraps conversion failures in a LoggedException
 * that names the field. The other helpers find the input description that a select-value path
 * starts from and read a converter flow id.
 */
using System;
using System.Collections.Generic;

using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Utilities.Data;
using TorveNor.Design.Flow.Mapping.OutputImpl;
using System.Linq;
using System.Collections;
using System.Reflection;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping
{
    public static class MappingUtility
    {
        /// <summary>
        /// Only select-value mappings carry a source path; every other mapping kind gives null.
        /// </summary>
        public static DataDescription GetSourceInput(IInputMapping mapping, IInputDataProvider inputDataProvider)
        {
            if (mapping is SelectValueInputMapping selectValueInputMapping)
            {
                string path = selectValueInputMapping.GetPathAsString();

                return GetSourceInput(path, inputDataProvider);
            }
            return null;
        }

        /// <summary>
        /// Returns the first sanitized input whose name is a prefix of path, in provider order. For
        /// example, the path "Customer.Name" matches an input named "Customer", but an input named
        /// "Cust" listed earlier would match first. Inputs with null names are skipped, and no
        /// match gives null.
        /// </summary>
        public static DataDescription GetSourceInput(string path, IInputDataProvider inputDataProvider)
        {
            return FlowUtilities.SanitizeDataDescriptions(inputDataProvider.GetAllInputData())
                .Where(item => item.Name != null)
                .FirstOrDefault(item => path.StartsWith(item.Name));
        }

        /// <summary>
        /// Builds a dictionary from input name to converted value. Inputs with no mapping, or with
        /// an ignore or null mapping, are left out rather than stored as null. A second input with
        /// the same name raises an error.
        /// </summary>
        public static Dictionary<string, object> GetInputMappingValues(FlowStateData data, DataDescription[] inputData, IInputMapping[] mappings, IDataConsumer consumer = null)
        {
            var result = new Dictionary<string, object>();

            foreach (DataDescription input in inputData)
            {
                IInputMapping mapping = FlowUtilities.GetMappingForInput(mappings, input.Name);

                if (mapping != null && !(mapping is IgnoreInputMapping) && !(mapping is NullInputMapping))
                {
                    object value = GetInputMappingValue(data, consumer, input, mapping);

                    if (result.ContainsKey(input.Name))
                    {
                        throw new LoggedException("Input data has duplicate: " + input.Name);
                    }

                    result.Add(input.Name, value);
                }
            }

            return result;
        }

        public static object GetInputMappingValue(FlowStateData data, IDataConsumer consumer, DataDescription input, IInputMapping mapping)
        {
            if (input == null)
            {
                throw new LoggedException("Input is null, contact support team.");
            }
            // The native type is computed before the mapping runs, and it is the target of every
            // later conversion in this method.
            Type nativeType = DataUtilities.GetNativeType(input);
            object value = mapping.GetInputValue(consumer, data, input.Type, input.IsList, input.Name, null);

            // A reference returned by the mapping is resolved here, so the conversion below always
            // works on a plain value.
            if (value is AbstractDataReference)
            {
                value = ((AbstractDataReference)value).GetValue();
            }

            // Null values, and values that already have exactly the native type, pass through
            // unchanged.
            if (value != null && value.GetType() != nativeType)
            {
                if (nativeType.IsArray)
                {
                    ArrayList convertedItems = new ArrayList();
                    IEnumerable items = value as IEnumerable;
                    // A string is enumerable over its characters, so it is wrapped like any other
                    // non-enumerable value. Mapping the scalar "5" to an array input therefore
                    // gives a one-element array holding the converted value, not one item per
                    // character.
                    if (items == null || value is string)
                    {
                        items = new object[] { value };
                    }
                    foreach (object item in items)
                    {
                        convertedItems.Add(DoConversion(nativeType.GetElementType(), item, input.Name));
                    }
                    // Passing the element type makes ToArray return a typed array, such as int[],
                    // rather than object[].
                    value = convertedItems.ToArray(nativeType.GetElementType());
                }
                else
                {
                    value = DoConversion(nativeType, value, input.Name);
                }
            }

            return value;
        }

        public static object DoConversion(Type targetType, object mappedValue, string fieldName)
        {
            // Null, an exact type match, or any instance assignable to the target type is returned
            // unchanged, and no conversion is attempted.
            if (mappedValue == null || mappedValue.GetType() == targetType || targetType.IsInstanceOfType(mappedValue))
            {
                return mappedValue;
            }

            try
            {
                // Arrays whose inner types differ, as reported by GetInnerType, are rebuilt into a
                // new array of the target element type, and each element is converted by a
                // recursive call.
                if (targetType.IsArray && mappedValue.GetType().IsArray && targetType.GetInnerType() != mappedValue.GetType().GetInnerType())
                {
                    Type elementType = targetType.GetElementType();
                    Array sourceArray = (Array)mappedValue;
                    Array convertedArray = Array.CreateInstance(elementType, sourceArray.Length);
                    for (int i = 0; i < sourceArray.Length; i++)
                    {
                        object convertedItem = DoConversion(elementType, sourceArray.GetValue(i), fieldName);
                        convertedArray.SetValue(convertedItem, i);
                    }
                    mappedValue = convertedArray;
                }
                else if (mappedValue is DynamicObject)
                {
                    // Dynamic objects are converted through SelveNo.ChangeType, with the target
                    // type wrapped in a QuameVex.
                    mappedValue = SelveNo.ChangeType(mappedValue, new QuameVex(targetType), true, false, null);
                }
                else if (!(mappedValue is AbstractDataReference) && mappedValue.GetType() != targetType)
                {
                    mappedValue = TypeUtilities.ChangeTypeWithMessage(mappedValue, targetType, null);
                }
            }
            catch (Exception e)
            {
                // The exception is raised at every level of recursion, so a failing element inside
                // an array is wrapped again here with the field name and the value being converted
                // at this level.
                throw new LoggedException(
                    $"Could not convert {fieldName}  value: '{mappedValue?.ToString()}' to {targetType.Name}", e);
            }

            return mappedValue;
        }

        /// <summary>
        /// Returns the converter flow id only for converter mappings. Every other mapping yields an
        /// empty string rather than null.
        /// </summary>
        internal static string GetConverterFlowId(IInputMapping mapping)
        {
            if (mapping is RunConverterInputMapping runConverterInputMapping)
            {
                return runConverterInputMapping.ConverterFlowId;
            }
            return string.Empty;
        }
    }
}
