/*
 * Splits an object result into its members and hands each member to the sub-mapping whose
 * OutputDataName names it; that sub-mapping then writes the value into the flow state. Member
 * values come from a member accessor when one exists for the runtime type, otherwise from a path
 * lookup told not to throw on a bad path. The class serializes its sub-mappings itself, as a count
 * followed by item_0, item_1 and so on. Validation matches sub-mappings to the members of the
 * mapped type and reports every member that is left unmapped.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Data.ObjectComparison;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// The PropertiesOutputMapping
    /// </summary>
    [Writable]
    public sealed class PropertiesOutputMapping : OutputMappingBase, IWritable, IFlowAwareMapping, IComplexOutputMapping
    {
        #region Construction
        public PropertiesOutputMapping()
        {
        }
        #endregion
        #region UsesData
        public override bool UsesData(string name)
        {
            // Returns true if any sub-mapping reports the name; an empty array yields false.
            if (SubMappings.IsNotEmpty())
            {
                foreach (IOutputMapping m in SubMappings)
                {
                    if (m.UsesData(name))
                        return true;
                }
            }
            return false;
        }
        public override void ChangeDataName(string fromName, string toName)
        {
            if (SubMappings.IsNotEmpty())
            {
                // Each sub-mapping applies the rename to its own target name.
                Array.ForEach(SubMappings, s => s.ChangeDataName(fromName, toName));
            }
        }
        #endregion
        #region Properties
        /// <summary>
        /// SubMappings
        /// 
        /// An array of IOutputMapping's that will be evaluated in this type
        /// </summary>
        [WritableValue]
        public IOutputMapping[] SubMappings
        {
            get { return subMappings; }
            set 
            {
                // Only a change in length between two non-null arrays flags revalidation. Read
                // assigns through this setter, so loading a differently sized list over an
                // existing one raises the flag.
                if (subMappings != null && value != null && subMappings.Length != value.Length)
                {
                    OutputMappingBase.ReRunFlowValidation = true;
                }
                subMappings = value;
            }
        }
        #endregion
        #region Private Variables
        IOutputMapping[] subMappings;
        #endregion

        #region Methods
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
        {
            #region First do the mapping customized to this type.
            object value = resultData[resultValueName];
            // A null result maps nothing, so the variables targeted by the sub-mappings keep their
            // previous values.
            if (value == null)
                return;  // there's nothing to do below if the value is null
            if (! SubMappings.IsEmpty())
            {
                foreach (IOutputMapping submapping in SubMappings)
                {
                    // Null slots and ignore mappings are skipped before any member lookup is
                    // attempted.
                    if (submapping == null || submapping is IgnoreOutputMapping)
                    {
                        continue;
                    }

                    // The accessor is looked up by the value's runtime type, not by a declared
                    // type, and by the member name the sub-mapping targets.
                    DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(value.GetType(), submapping.OutputDataName);

                    object mappingValue;
                    if (accessor != null)
                    {
                        mappingValue = accessor.GetValue(value);
                    }
                    else
                    {
                        // This is the fallback when no accessor exists: OutputDataName is read as
                        // a member path on the value, and a bad path does not throw.
                        mappingValue = DataUtilities.GetValue(value, submapping.OutputDataName, valueIsInterpretedAsTheElementLinkPath: false, throwExecptionOnBadPath: false);
                    }

                    // Each member is placed in a fresh ResultData keyed by the member name, and
                    // that name is also passed as resultValueName. For example, a
                    // PassThroughOutputMapping for member "City" writes a flow variable named
                    // "City".
                    ResultData elementResultData = new ResultData(resultData.ResultPath);
                    elementResultData[submapping.OutputDataName] = mappingValue;

                    submapping.DoMapping(submapping.OutputDataName, overallData, elementResultData, flowId, stepId, stepInputData);
                }
            }
            #endregion
        }
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            if (SubMappings != null && SubMappings.Length > 0)
            {
                foreach (IOutputMapping subMapping in SubMappings) 
                {
                    // The descriptions of all sub-mappings are concatenated in array order.
                    dataDescriptions.AddRange(subMapping.GetDataDescriptionForOutput());
                }
            }
            return dataDescriptions.ToArray();
        }
        #endregion

        #region IWritable Members

        public void Read(ReadStream stream)
        {
            IOutputMapping[] outputMappings;

            // A missing "count" entry reads as 0, and 0 produces an empty array rather than null.
            int count = stream.GetValue<int>("count", 0);
            if (count == 0) 
                outputMappings = new IOutputMapping[0];
            else
            {
                outputMappings = new IOutputMapping[count];
                for (int i = 0; i < count; i++)
                {
                    // Keys run from item_0 to item_{count-1}, matching the layout written by Save.
                    outputMappings[i] = stream.GetValue<IOutputMapping>(String.Format("item_{0}",i));
                }
            }

            this.SubMappings = outputMappings;
        }

        public void Save(WriteStream stream)
        {
            IOutputMapping[] outputMappings = this.SubMappings;
            // Null and empty arrays are both saved as count 0, so after a round trip they read
            // back as an empty array.
            if (outputMappings == null || outputMappings.Length == 0)
                stream.Add("count", 0);
            else
            {
                stream.Add("count", outputMappings.Length);
                for (int i = 0; i < outputMappings.Length; i++)
                {
                    IOutputMapping subMapping = outputMappings[i];
                    stream.Add(String.Format("item_{0}",i), subMapping);
                }
            }
        }

        #endregion

        #region IFlowStepMappingHelper Members

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // These are the readable members of the mapped type; a null result is treated as
            // having no members.
            DataDescription[] membersData = DataUtilities.GetDataDescriptions(mappedData, DataDescriptionType.Read) ?? new DataDescription[0];

            // The result has two parts. First come the issues from validating each sub-mapping
            // against the member of the same name, with null passed when there is none. Then comes
            // one fatal issue per member that no sub-mapping names. For example, members A and B
            // with a single sub-mapping for A yields A's issues plus "Member 'B' is not mapped."
            return ArrayUtilities.ExpandLists<ValidationIssue>((SubMappings ?? new IOutputMapping[0]).Select(m => step.GetMappingInvalidIssues(membersData.FirstOrDefault(d => d.Name == m.OutputDataName), m)))
                              .Concat(membersData.Where(d => !(SubMappings ?? new IOutputMapping[0]).Any(m => m.OutputDataName == d.Name))
                                                .Select(d => new ValidationIssue(this,
                                                                                 string.Format("Member '{0}' is not mapped.", d.Name),
                                                                                 "",
                                                                                 BreakLevel.Fatal))).ToArray();
        }
        #endregion
    }
}
