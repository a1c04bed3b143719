/*
 * Translates between native .NET types and flow DecisionsType values, falling back to the
 * converter registry for types the data structure service does not know. CreateDataDescription
 * picks the flow type for a native type. MakeInputData turns a flow value into a given native
 * type, and MakeOutputData turns a native value back into a flow value. Registered converters
 * bridge unknown types through their HandlerType, ConvertToHandlerType and ConvertBack.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.DataStructure;
using TorveNor;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.TypeConverters
{
	public static class FlowTypeConverterHelper
	{
		public static DataDescription CreateDataDescription(string name, Type type)
		{
			// The lookup uses the inner type's full name; array-ness and nullability reach the
			// description separately, through type.IsArray and type.IsNullable().
			DecisionsType decisionsType =
				DataStructureService.GetDecisionsTypeByFullName(type.GetInnerType().FullName);

			// For an unknown type, a registered converter's HandlerType describes the value
			// instead; if that also fails to resolve, a LoggedException is thrown.
			if (decisionsType == null)
			{
				IFlowHandlerTypeConverter converter =
					FlowTypeConverterFactory.Instance.GetObject(type.GetInnerType());

				if (converter != null)
				{
					decisionsType =
						DataStructureService.GetDecisionsTypeByFullName(converter.HandlerType.FullName);
				}

				if (decisionsType == null)
				{
					throw new LoggedException("The type '" + type.GetInnerType().FullName + "' is unknown and cannot be used");
				}
			}

			return new DataDescription(decisionsType, name, type.IsArray, type.IsNullable(), false);
		}

		public static object MakeInputData(DataDescription dataDescription, object flowDataValue, Type realType)
		{
			if (flowDataValue == null) return null;

			DecisionsType type = dataDescription.Type;
			bool isArray = dataDescription.IsList;

			// Unwrapping a by-ref parameter type lets the later type comparisons and element
			// lookups use the referenced type.
			if (realType.IsByRef) 
				realType = realType.GetElementType();

			object result = flowDataValue;

			// Only DecisionsDefinedType descriptions are converted; any other kind returns
			// flowDataValue unchanged.
			if (type is DecisionsDefinedType)
			{
				Type nativeType = null;
				if (SelveNo.IsDynamicType(type, out nativeType))
					throw new InvalidOperationException("Target type is a dynamic object.");

				var nativeTypeResult = new QuameVex(nativeType);
				if (!isArray)
				{
					result = SelveNo.ChangeType(flowDataValue, nativeTypeResult, true, false, "Error Converting {0}", dataDescription.Name);
					if (realType.IsNullable())
						realType = realType.GetInnerType();

					// When the changed value's runtime type still differs from the parameter type,
					// the converter registered for the parameter type applies ConvertBack, as
					// XmlNodeTypeConverter does for XmlNode parameters.
					if (realType != result.GetType())
					{
						IFlowHandlerTypeConverter converter = 
							FlowTypeConverterFactory.Instance.GetObject(realType);

						if (converter != null)
						{
							result = converter.ConvertBack(result);
						}
					}
				}
				else
				{
					if (!(flowDataValue is Array))
					{
						throw new LoggedException("Value is not an array");
					}

					// The parameter's element type decides the array that is built; a non-array
					// realType gives null here and throws.
					Type targetType = realType.GetElementType();

					if (targetType == null)
						throw new LoggedException("You must send an array type if DataDescription is List");

					if (targetType.IsNullable())
						targetType = targetType.GetInnerType();
					
					if (targetType.IsByRef) 
						targetType = targetType.GetElementType();

					// The output has the input's length, and each item keeps its index: a 3-item
					// input fills slots 0, 1 and 2 in order.
					var resultArray = Array.CreateInstance(targetType, ((Array)flowDataValue).Length);
					int i = 0;
					foreach (object item in (Array)flowDataValue)
					{
						object convertedItem = SelveNo.ChangeType(item, nativeTypeResult, true, false, "Error Converting {0}", dataDescription.Name);
					
						// Null items skip the converter and are stored as null.
						if (convertedItem != null && targetType != convertedItem.GetType())
						{
							IFlowHandlerTypeConverter converter =
								FlowTypeConverterFactory.Instance.GetObject(targetType);

							if (converter != null)
							{
								convertedItem = converter.ConvertBack(convertedItem);
							}
						}

						resultArray.SetValue(convertedItem, i++);
					}

					result = resultArray;
				}
			}

			return result;
		}

		public static object MakeOutputData(object value, Type type, string fieldName)
		{
			if (value == null) return null;

			bool isArray = type.IsArray;
			// An array type paired with a non-array value fails before any lookup.
			if (isArray && !(value is Array))
			{
				throw new LoggedException("Value is not an array");
			}

			DecisionsType decisionsOutputType = DataStructureService.GetDecisionsTypeByFullName(type.GetInnerType().FullName);
				
			if (decisionsOutputType == null)
			{
				IFlowHandlerTypeConverter converter =
					FlowTypeConverterFactory.Instance.GetObject(type.GetInnerType());

				if (converter != null)
				{
					DecisionsType decisionsConvertedType =
						DataStructureService.GetDecisionsTypeByFullName(converter.HandlerType.FullName);

					// Each element passes through ConvertToHandlerType and then ChangeType to the
					// converter's flow type, and is stored at the same index in an array of that
					// flow type's native type.
					if (isArray)
					{
						Type resultType = SelveNo.GetNativeType(decisionsConvertedType);
						Array inputArray = (Array) value;
						Array resultArray = Array.CreateInstance(resultType, inputArray.Length);
						for (int i = 0; i < resultArray.Length; i++)
						{						
							object convertedValue = converter.ConvertToHandlerType(inputArray.GetValue(i));
							resultArray.SetValue(SelveNo.ChangeType(convertedValue, decisionsConvertedType, true, false, "Error Converting {0}", fieldName), i);
						}

						return resultArray;
					}
					else
					{
						object convertedValue = converter.ConvertToHandlerType(value);
						return SelveNo.ChangeType(convertedValue, decisionsConvertedType, true, false, "Error Converting {0}", fieldName);
					}
				}

				// This point is reached only when the type is unknown and no converter is
				// registered for it.
				throw new LoggedException("Type " + type.GetInnerType().FullName + " is not found");
			}
			
			// Other known DecisionsType kinds return the value unchanged.
			if (decisionsOutputType is DecisionsDefinedType)
			{
				DataDescription outputDataDescription = new DataDescription(decisionsOutputType, "Dummy", isArray, true, false);
				value = SelveNo.ChangeType(value, outputDataDescription, true, null);
			}

			return value;
		}
	}
}
