/*
 * Flattens the lists returned by several sub-mappings into one typed array. GetInputValue
 * evaluates each sub-mapping with the caller's expectedType and expectingArray and ignores results
 * that are not an IList. It checks and keeps each non-null element, then converts the combined
 * elements into a native array of expectedType. Elements follow the sub-mapping order and then the
 * order within each list. UsesData, ChangeDataName and GetValidationIssues forward to the
 * sub-mappings, and Read and Save persist them as "count" plus "item_N" entries.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public sealed class ConcatArraysInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IComplexInputMapping
    {
        public ConcatArraysInputMapping()
        {

        }

        public override bool UsesData(string name)
        {
            if (ArrayUtilities.IsNotEmpty(SubMappings))
            {
                foreach (IInputMapping sub in SubMappings)
                {
                    if (sub.UsesData(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if (ArrayUtilities.IsNotEmpty(SubMappings))
            {
                Array.ForEach(SubMappings, s =>
                {
                    s.ChangeDataName(fromName, toName);
                });
            }
        }

        /// <summary>
        /// The sources whose lists are concatenated, in order. Null entries are not skipped by
        /// UsesData, ChangeDataName or GetInputValue.
        /// </summary>
        public IInputMapping[] SubMappings { get; set; }

        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, String valueName, Object parentObject)
        {
            List<Object> values = new List<Object>();
            if (!ArrayUtilities.IsEmpty(SubMappings))
            {
                foreach (IInputMapping subMapping in SubMappings)
                {
                    // Each sub-mapping is asked with the same expectedType and expectingArray as
                    // this call, because it is meant to return a whole list rather than one
                    // element.
                    IList inputList = subMapping.GetInputValue(consumer, currentData, expectedType, expectingArray, valueName,values) as IList;
                    // A null or non-list result adds nothing instead of failing.
                    if (inputList != null)
                    {
                        foreach (Object inputVal in inputList)
                        {
                            // Null elements are dropped. For example, lists [a, null] and [b]
                            // concatenate to the two-element array [a, b].
                            if (inputVal != null)
                            {
                                // Dynamic elements are checked by their declared data type and
                                // others by their runtime type wrapped in QuameVex. One rejected
                                // element aborts the whole result.
                                if (!SelveNo.IsAssignableFrom(expectedType, inputVal is DynamicObject ? ((DynamicObject)inputVal).GetDataType() : new QuameVex(inputVal.GetType())))
                                    throw new InvalidOperationException("A sub-mapping of the array builder returned invalid data.");
                                values.Add(inputVal);
                            }
                        }
                    }
                }
            }
            try
            {
                // The length is the total number of non-null elements across all lists, and the
                // result is an empty array when there are none.
                Array returnArray = Array.CreateInstance(DataUtilities.GetNativeType(expectedType), values.Count);
                for (int i = 0; i < values.Count; i++)
                {
                    Object item = values[i];
                    // The index in the error label is the position in the combined array, not in
                    // the source list.
                    returnArray.SetValue(
                        SelveNo.ChangeType(item, expectedType, true,
                            false, 
                            "ValueName {0}, ParentType {1}, Index {2}",
                            valueName, parentObject == null ? "null" : parentObject.GetType().Name, i), i); 
                }

                return returnArray;
            }
            catch (Exception ex)
            {
                // Any array-creation or conversion failure is rethrown as one
                // InvalidOperationException, with the original as inner exception.
                throw new InvalidOperationException("Could not convert all items to array element type.", ex);
            }
        }

        #region IWritable Members

        public void Read(ReadStream stream)
        {
            IInputMapping[] mappings = null;
            // A missing "count" reads as 0, which gives an empty, non-null SubMappings array.
            int itemCount = stream.GetValue<int>("count", 0);
            if (itemCount == 0)
            {
                mappings = new IInputMapping[0];
            }
            else
            {
                mappings = new IInputMapping[itemCount];
                for (int i = 0; i < itemCount; i++)
                {
                    mappings[i] = stream.GetValue<IInputMapping>(String.Format("item_{0}", i));
                }
            }
            SubMappings = mappings;
        }

        public void Save(WriteStream stream)
        {
            IInputMapping[] mappings = SubMappings;
            // Null and empty are both saved as count 0, so a null list comes back as an empty
            // array after a round trip.
            if (mappings == null || mappings.Length == 0)
            {
                stream.Add("count", 0);
            }
            else
            {
                stream.Add("count", mappings.Length);
                for (int i = 0; i < mappings.Length; i++)
                {
                    IInputMapping mapping = mappings[i];
                    stream.Add(String.Format("item_{0}", i), mapping);
                }
            }
        }

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // Each sub-mapping must supply a list, so validation uses a list copy of the target
            // description. mappedData is cloned so the caller's description is not changed, and it
            // must not be null.
            DataDescription elementData = mappedData.CloneData();
            elementData.IsList = true;

            return (from m in (SubMappings ?? new IInputMapping[0]) 
                    select step.GetMappingInvalidIssues(elementData, m)).ExpandLists<ValidationIssue>().ToArray();
        }

        #endregion

        public override string ToString()
        {
            // Gives, for example, "[2 items]". Null entries are counted too.
            return $"[{(SubMappings ?? new IInputMapping[0]).Count()} items]";
        }
    }
}
