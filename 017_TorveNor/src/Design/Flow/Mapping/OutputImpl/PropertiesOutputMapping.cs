/*
 * Output mapping that splits a structured result object into its members and hands each one to a
 * sub-mapping named after that member. Mapping reads the member through a data-member accessor or
 * a fallback lookup, wraps it as a one-value result and calls the sub-mapping, while output
 * descriptions, data-use checks and renames are gathered from or passed to the sub-mappings. The
 * sub-mappings are stored by hand as a count plus numbered items, and validation collects issues
 * for each sub-mapping plus one for each result member no sub-mapping covers.
 */
using System;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    [Writable]
    public sealed class PropertiesOutputMapping : OutputMappingBase, IWritable, IFlowAwareMapping, IComplexOutputMapping
    {
        public PropertiesOutputMapping()
            : base()
        {
        }

        public override bool UsesData(string name)
        {
            // True as soon as any sub-mapping uses the name; with no sub-mappings nothing counts
            // as used.
            if (SubMappings.IsNotEmpty())
            {
                foreach (IOutputMapping mapping in SubMappings)
                {
                    if (mapping.UsesData(name))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if(SubMappings.IsNotEmpty())
            {
                Array.ForEach(SubMappings, s => s.ChangeDataName(fromName, toName));
            }
        }

        private IOutputMapping[] subMappings;
        [WritableValue]
        public IOutputMapping[] SubMappings
        {
            get { return this.subMappings; }
            set
            {
                // Setting the array raises the per-thread revalidation flag only when both the old
                // and new arrays exist and their lengths differ; a first assignment from null does
                // not.
                if (this.subMappings != null && value != null && this.subMappings.Length != value.Length) 
                    ReRunFlowValidation = true;

                this.subMappings = value;
            }
        }

        #region IOutputMapping Members

        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData,
                                       string flowId, string stepId, DataPair[] stepInputData)
        {
            object rtn = resultData[resultValueName];
            // A null result maps nothing, so flow state keeps whatever values it already had under
            // the sub-mappings' names.
            if (rtn == null)
            {
                return;
            }

            if (!ArrayUtilities.IsEmpty(this.SubMappings))
            {
                foreach (IOutputMapping subMapping in SubMappings)
                {
                    if (subMapping != null && !(subMapping is IgnoreOutputMapping))
                    {
                        // Each sub-mapping's OutputDataName is a member name on the result's
                        // runtime type; for a result with a Total member and a sub-mapping named
                        // "Total", the Total value is read.
                        DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(rtn.GetType(), subMapping.OutputDataName);

                        object value;
                        if (accessor != null)
                        {
                            value = accessor.GetValue(rtn);
                        }
                        else
                        {
                            value = DataUtilities.GetValue(rtn, subMapping.OutputDataName, false, false);
                        }
                        // The sub-mapping sees a fresh result holding only this member, under its
                        // own name and with the outer result path.
                        ResultData subResultData = new ResultData(resultData.ResultPath);
                        subResultData[subMapping.OutputDataName] = value;

                        subMapping.DoMapping(subMapping.OutputDataName, overallData, subResultData, flowId, stepId, stepInputData);
                    }
                }
            }
        }

        public override DataDescription[] GetDataDescriptionForOutput()
        {
            List<DataDescription> rtns = new List<DataDescription>();
            if (this.SubMappings != null)
            {
                foreach (IOutputMapping mapping in SubMappings)
                {
                    rtns.AddRange(mapping.GetDataDescriptionForOutput());
                }
            }
            return rtns.ToArray();
        }
        #endregion

        #region Writable and Extended Writable Members

        #region IWritable Members

        public void Read(ReadStream stream)
        {
            IOutputMapping[] mappings;
            // A missing count reads as 0 and yields an empty array, not null; assignment goes
            // through the setter, so a length change raises the revalidation flag.
            int count = stream.GetValue<int>("count", 0);

            if (count == 0)
            {
                mappings = new IOutputMapping[0];
            }
            else
            {
                mappings = new IOutputMapping[count];
                for (int i = 0; i < count; i++)
                {
                    mappings[i] = stream.GetValue<IOutputMapping>(String.Format("item_{0}", i));
                }
            }
            SubMappings = mappings;
        }

        public void Save(WriteStream stream)
        {
            IOutputMapping[] mappings = this.SubMappings;
            // Null and empty arrays are both saved as count 0, so after a reload they come back as
            // an empty array; entries are written as "item_0", "item_1" and so on, matching Read.
            if (mappings == null || mappings.Length == 0)
            {
                stream.Add("count", 0);
            }
            else
            {
                stream.Add("count", mappings.Length);
                for (int i = 0; i < mappings.Length; i++)
                {
                    IOutputMapping mapping = mappings[i];
                    stream.Add(String.Format("item_{0}", i), mapping);
                }
            }
        }
        #endregion

        #endregion

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // A null member list is treated as no members.
            DataDescription[] membersData = DataUtilities.GetDataDescriptions(mappedData, DataDescriptionType.Read, true, -1) ?? new DataDescription[0];

            // Each sub-mapping is checked against the member of the same name, or against null
            // when the mapped data has no such member, and the per-mapping issue arrays are
            // flattened into one.
            var issuesForMappings = (SubMappings ?? new IOutputMapping[0])
                .Select<IOutputMapping, ValidationIssue[]>(m =>
                    Extenders.GetMappingInvalidIssues(step, membersData.FirstOrDefault(d => d.Name == m.OutputDataName), m)
                )
                .ExpandLists()
                .ToArray();

            // Every member with no sub-mapping of the same name adds a fatal issue; for members A
            // and B with only A mapped, B gets "Member 'B' is not mapped."
            var issuesForMembers = membersData
                .Where(d => !(SubMappings ?? new IOutputMapping[0]).Any(m => m.OutputDataName == d.Name))
                .Select(d => new ValidationIssue(this, string.Format("Member '{0}' is not mapped.", d.Name), string.Empty, BreakLevel.Fatal));

            return issuesForMappings.Concat(issuesForMembers).ToArray();
        }
    }
}
