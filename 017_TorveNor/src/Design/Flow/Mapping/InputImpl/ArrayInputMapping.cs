/*
 * Builds a typed array from a list of sub-mappings, each of which supplies at most one element.
 * GetInputValue evaluates each non-null sub-mapping as a single value of the expected element
 * type. It unwraps data references, skips null results and checks each value's type, then converts
 * all collected values into a native array of that type. UsesData, ChangeDataName and
 * GetValidationIssues forward to the same sub-mappings. Read and Save persist them as a "count"
 * entry followed by "item_0", "item_1" and so on.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public sealed class ArrayInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IComplexInputMapping
    {
        public ArrayInputMapping()
        {

        }

        /// <summary>
        /// Element sources in output order. Both the array and its entries may be null, and
        /// GetInputValue, UsesData and ChangeDataName all tolerate that.
        /// </summary>
        public IInputMapping[] SubMappings { get; set; }

        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, String valueName, Object parentObject)
        {
            List<Object> values = new List<Object>();
            // Null entries are dropped up front, so a list like [a, null, b] yields at most two
            // elements and the indexes stay contiguous.
            IInputMapping[] validMappings = (SubMappings ?? new IInputMapping[0]).Where(m => m != null).ToArray();
            if (!ArrayUtilities.IsEmpty(validMappings))
            {
                foreach (IInputMapping subMapping in validMappings)
                {
                    // expectingArray is passed as false because each sub-mapping supplies one
                    // element, not the whole array.
                    Object retVal = subMapping.GetInputValue(consumer, currentData, expectedType, false, valueName, values);
                    // A null result is skipped rather than stored, so the array can be shorter
                    // than the number of sub-mappings.
                    if (retVal != null)
                    {
                        // The reference is resolved first so that both the type check and the
                        // conversion see the actual value.
                        if (retVal is AbstractDataReference)
                            retVal = (retVal as AbstractDataReference).GetValue();
                        // Dynamic objects are checked by their declared data type and other values
                        // by their runtime CLR type. A rejected value aborts the whole build.
                        if (!SelveNo.IsAssignableFrom(expectedType, retVal is DynamicObject ? ((DynamicObject)retVal).GetDataType() : retVal.GetType()))
                            throw new InvalidOperationException("A sub-mapping of the array builder returned invalid data.");
                        values.Add(retVal);
                    }
                }
            }
            try
            {
                // The length equals the number of values collected. With no usable sub-mappings
                // this returns an empty array, not null.
                Array returnArray = Array.CreateInstance(DataUtilities.GetNativeType(expectedType), values.Count);
                for (int i = 0; i < values.Count; i++)
                {
                    Object item = values[i];
                    // Each item is converted to the element type. The format string and its
                    // arguments label any conversion error with the value name, the parent's type
                    // name (or "null") and the element index.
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

        public override bool UsesData(string name)
        {
            // Returns true as soon as any non-null sub-mapping reads the named data. A null or
            // empty list uses nothing.
            if (ArrayUtilities.IsNotEmpty(SubMappings))
            {
                foreach (IInputMapping sub in SubMappings)
                {
                    if (sub != null && sub.UsesData(name))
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
                // The rename is pushed into every sub-mapping, and null entries are skipped by the
                // null-conditional call.
                Array.ForEach(SubMappings, s =>
                                                                     {
                                                                         s?.ChangeDataName(fromName, toName);
                                                                     });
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
                    // The keys must match the "item_{index}" format written by Save.
                    mappings[i] = stream.GetValue<IInputMapping>(String.Format("item_{0}", i));
                }
            }
            SubMappings = mappings;
        }

        public void Save(WriteStream stream)
        {
            IInputMapping[] mappings = SubMappings;
            // Null and empty are both saved as count 0, so after a round trip a null list comes
            // back as an empty array.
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
            if (mappedData != null)
            {
                // Each sub-mapping produces one element, so it is validated against a non-list
                // copy of the target description. Cloning leaves the caller's description
                // unchanged.
                DataDescription elementData = mappedData.CloneData();
                elementData.IsList = false;

                return (from m in (SubMappings ?? new IInputMapping[0])
                        where m != null
                        select m.GetMappingInvalidIssues(step, elementData)).ExpandLists<ValidationIssue>().ToArray();
            }
            // With no target description there is nothing to check, and null is returned rather
            // than an empty array.
            return null;
        }

        #endregion

        public override string ToString()
        {
            // Gives, for example, "[3 items]". Null entries are counted too.
            return $"[{(SubMappings ?? new IInputMapping[0]).Count()} items]";
        }
    }
}
