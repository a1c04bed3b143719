/*
 * Creates or reuses an object of the expected type and fills its writable members from named
 * sub-mappings. GetInputValue takes the expected type's write-side data descriptions and drops the
 * read-only ones. When OnlyCreateIfDoesNotExist is set it first looks for an existing object, and
 * otherwise creates one. It then evaluates each sub-mapping against the member it matches and sets
 * the result on the object. GetValidationIssues also appends IgnoreInputMapping entries for
 * members that are not yet mapped. Read flags streams that lack "mappingsConverted", and
 * ReadComplete relies on that flag, so it only has an effect after Read.
 */
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities.Data;
using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.Mapping.InputImpl
{
    [Writable]
    public class BuildDataInputMapping : InputMappingBase, IWritable, IFlowAwareMapping, IComplexInputMapping, IReadComplete
    {
        /// <summary>
        /// Set by Read when the stream lacks the "mappingsConverted" marker, and consumed only by
        /// ReadComplete.
        /// </summary>
        private bool convertOldMappings = false;

        public BuildDataInputMapping()
        {
        }

        public IInputMapping[] SubMappings { get; set; }
        /// <summary>
        /// When true, GetInputValue first looks for an existing value and creates a new instance
        /// only if that lookup yields null.
        /// </summary>
        [WritableValue]
        public bool OnlyCreateIfDoesNotExist { get; set; }
        [WritableValue]
        public string[] SelectedProperties { get; set; }

        public override bool UsesData(string name)
        {
            if(ArrayUtilities.IsNotEmpty(SubMappings))
            {
                foreach(IInputMapping sub in SubMappings)
                {
                    if(sub.UsesData(name))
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
                Array.ForEach(SubMappings, s =>{s.ChangeDataName(fromName, toName);});
            }
        }

        public override object GetInputValue(IDataConsumer consumer, FlowStateData currentData, DecisionsType expectedType, bool expectingArray, String valueName, object parentObject)
        {
            //If expectedType is a Type:Read, mappings should point to Type:Write fields
            DataDescription[] expectedDataDescriptions = expectedType.GetDataDescriptionsForType(DataDescriptionType.Write);

            //Don't write to readonly properties
            expectedDataDescriptions = (expectedDataDescriptions ?? new DataDescription[0]).Where(md => md != null && ! md.IsReadOnly).ToArray();
            object retVal = null;

            if (OnlyCreateIfDoesNotExist)
            {
                // Without a parent object the existing value is looked up by valueName in the flow
                // data. With a parent, it is read from the parent's member of that name, and a
                // missing member leaves retVal null.
                if (parentObject == null)
                {
                    retVal = DataUtilities.GetValue(currentData, valueName);
                }
                else
                {
                    DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(parentObject.GetType(), valueName);
                    if (accessor != null)
                    {
                        retVal = accessor.GetValue(parentObject);
                    }
                }
            }

            // A new instance is created whenever no existing value was found, which includes every
            // call where OnlyCreateIfDoesNotExist is false.
            if (retVal == null)
            {
                retVal = DataUtilities.CreateInstance(expectedType);
            }

            if (!ArrayUtilities.IsEmpty(SubMappings))
            {
                foreach (IInputMapping subMapping in SubMappings)
                {
                    // Ignore mappings and null entries leave their member untouched, so it keeps
                    // whatever the new or reused object already holds.
                    if (subMapping is IgnoreInputMapping || subMapping == null)
                        continue;

                    // A sub-mapping whose name matches no writable, non-read-only member is
                    // skipped without error.
                    DataDescription matchingDescription = FlowUtilities.GetDataDescriptionForInput(expectedDataDescriptions, subMapping);
                    if (matchingDescription != null)
                    {
                        // The object being built is passed as the parent. A nested
                        // BuildDataInputMapping with OnlyCreateIfDoesNotExist can therefore read
                        // the member's current value from it through its accessor.
                        Object outputValue = subMapping.GetInputValue(consumer, currentData, matchingDescription.Type, matchingDescription.IsList, matchingDescription.Name, retVal);
                        if (outputValue is AbstractDataReference)
                            outputValue = (outputValue as AbstractDataReference).GetValue();

                        // Dynamic values, single or in arrays, are converted against the member's
                        // description before assignment. Other values are set exactly as returned.
                        if (outputValue is DynamicObject || outputValue is DynamicObject[])
                            outputValue = SelveNo.ChangeType(outputValue, matchingDescription, true, $"Error converting {{0}} {subMapping.InputDataName}");
                        
                        DataUtilities.SetValue(retVal, matchingDescription.Name, outputValue);
                    }
                }
            }
            return retVal;
        }

        #region IWritable Members
        public void Read(ReadStream stream)
        {
            // A stream without the marker comes from before the NullInputMapping conversion, so
            // ReadComplete must convert it.
            if(!stream.ContainsValue("mappingsConverted"))
            {
                convertOldMappings = true;
            }
            IInputMapping[] mappings = null;
            // A missing "count" reads as 0 and gives an empty array.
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
            // The output is always marked as converted, so a later Read of it does not rerun the
            // NullInputMapping conversion.
            stream.Add("mappingsConverted", true);
            IInputMapping[] mappings = SubMappings;
            if(mappings == null || mappings.Length == 0)
            {
                stream.Add("count", 0);
            }
            else
            {
                stream.Add("count", mappings.Length);
                for(int i = 0; i < mappings.Length; i++)
                {
                    IInputMapping mapping = mappings[i];
                    stream.Add(String.Format("item_{0}", i), mapping);
                }
            }
        }

        /// <summary>
        /// Validates each sub-mapping against the writable, non-read-only member of mappedData that
        /// has its InputDataName. mappedData is dereferenced at once, so it must not be null.
        /// Sub-mappings that name no such member produce no issues.
        /// </summary>
        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            //If expectedType is a Type:Read, mappings should point to Type:Write fields
            DataDescription[] membersData = mappedData.GetDataDescriptions(DataDescriptionType.Write);

            //Don't write to readonly properties
            membersData = (membersData ?? new DataDescription[0]).Where(md => md != null && !md.IsReadOnly).ToArray();

            // A null sub-mapping contributes a null name, which matches no member.
            string[] mappingNames = (SubMappings ?? new IInputMapping[0]).Select(m => m?.InputDataName).ToArray();
            // Each member without a sub-mapping of the same name gets an IgnoreInputMapping, so
            // validation changes SubMappings as a side effect. For example, members A, B and C
            // with a mapping only for A add ignore mappings for B and C.
            IgnoreInputMapping[] newMappings = membersData.Where(d => !mappingNames.Contains(d.Name))
                .Select(d => new IgnoreInputMapping() { InputDataName = d.Name }).ToArray();

            if (newMappings is {Length: >0})
            {
                // Existing mappings keep their order, and the new ignore mappings are appended
                // after them.
                List<IInputMapping> allMappings = new List<IInputMapping>(SubMappings ?? new IgnoreInputMapping[0]);
                allMappings.AddRange(newMappings);
                SubMappings = allMappings.ToArray();
            }

            // When several member descriptions share a name, only the first is used to validate
            // the mapping.
            return (
            from m in (SubMappings ?? new IInputMapping[0])
            where m != null && membersData.Any(d => d.Name == m.InputDataName)
            select m.GetMappingInvalidIssues(step, (from d in membersData where d.Name == m.InputDataName select d).FirstOrDefault())).ExpandLists<ValidationIssue>().ToArray();
        }

        #endregion
        public override string ToString()
        {
            return $"[edit mappings]";
        }

        public void ReadComplete()
        {
            // Runs only when Read found no marker. Each NullInputMapping becomes an
            // IgnoreInputMapping with the same InputDataName, other entries keep their positions,
            // and a null list becomes an empty array.
            if (convertOldMappings)
            {
                List<IInputMapping> mappings = new List<IInputMapping>();
                if (SubMappings != null)
                {
                    foreach(IInputMapping mapping in SubMappings)
                    {
                        if (mapping is NullInputMapping)
                        {
                            mappings.Add(new IgnoreInputMapping() { InputDataName = mapping.InputDataName });
                        }
                        else
                            mappings.Add(mapping);
                    }
                }
                SubMappings = mappings.ToArray();
            }
        }
    }
}
