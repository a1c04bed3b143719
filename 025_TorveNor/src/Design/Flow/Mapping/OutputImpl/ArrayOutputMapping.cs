/*
 * Applies a list of output mappings position by position to the elements of a collection result.
 * Sub-mapping i receives element i, wrapped in its own ResultData under the same result name, and
 * writes it into the flow state itself. Usage checks, renames and output descriptions are all
 * delegated to the non-null sub-mappings. Validation treats each sub-mapping as mapping a single
 * element of the list. Replacing SubMappings with an array of a different length raises the
 * thread-static revalidation flag on OutputMappingBase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// The ArrayOutputMapping
    ///
    /// Represents what individual items in the mapped data will be mapped to in the data package
    /// </summary>
    [Writable] [Obsolete("This mapping is no longer available in designers. Old flows will have this converted to First Element Mapping.")]
    public sealed class ArrayOutputMapping : OutputMappingBase, IFlowAwareMapping, IComplexOutputMapping, IOutputMappingWithLinkedData
    {

        #region Construction
        public ArrayOutputMapping() : base()
        {

        }
        /// <summary>
        /// Keeps the description of the mapped data as LinkedData; the parameterless constructor
        /// leaves it null.
        /// </summary>
        public ArrayOutputMapping(DataDescription data)
        {
            this.data = data;
        }
        #endregion
        #region UsesData
        public override bool UsesData(string name)
        {
            // Returns true as soon as any non-null sub-mapping reports the name; null entries are
            // skipped, and an empty array yields false.
            if (SubMappings.IsNotEmpty())
            {
                foreach (IOutputMapping m in SubMappings)
                {
                    if (m != null && m.UsesData(name))
                        return true;
                }
            }
            return false;
        }
        public override void ChangeDataName(string fromName, string toName)
        {
            if (SubMappings.IsNotEmpty())
            {
                // The null-conditional call skips null slots, so a partly filled array can still
                // be renamed.
                Array.ForEach(SubMappings, s => s?.ChangeDataName(fromName, toName));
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
                // Only a change in length between two non-null arrays flags revalidation. The
                // first assignment from null, clearing to null, or swapping in an equally long
                // array leaves the flag alone.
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

        #region IFlowAwareMapping
        [WritableValue]
        DataDescription data;
        public DataDescription LinkedData { get { return this.data; } }
        #endregion

        #region Methods

        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
        {
            #region First do the mapping customized to this type.

            // Determine if the mapping types are right, and then go through each mapping on each element of the array
            if (SubMappings != null)
            {
                // The result must be an ICollection with at least as many items as there are
                // sub-mappings, and extra items are ignored; e.g. three elements with two
                // sub-mappings maps elements 0 and 1 and drops element 2.
                ICollection array = resultData[resultValueName] as ICollection;
                if (array != null && array.Count >= SubMappings.Length)
                {
                    // Copying into an object array gives the index access that ICollection itself
                    // lacks.
                    object[] elementsArray = new object[array.Count];
                    array.CopyTo(elementsArray, 0);

                    for (int i = 0; i < SubMappings.Length; i++)
                    {
                        IOutputMapping mapping = SubMappings[i];
                        // A null slot leaves its element unmapped but keeps the positions of the
                        // later ones.
                        if (mapping == null) continue;
                        object value = elementsArray[i];

                        // A fresh ResultData with the same path holds only this element under
                        // resultValueName, so the sub-mapping sees a single value rather than the
                        // whole collection.
                        ResultData elementResultData = new ResultData(resultData.ResultPath);
                        elementResultData[resultValueName] = value;

                        mapping.DoMapping(resultValueName, overallData, elementResultData, flowId, stepId, stepInputData);
                    }                   
                }
                else
                {
                    // Reached both when the value is not a collection and when it is too short; a
                    // null SubMappings skips the check entirely and maps nothing.
                    throw new InvalidOperationException("Flow variable is not a collection or doesn't have enough items.");
                }
            }


            #endregion
        }
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            List<DataDescription> dataDescriptions = new List<DataDescription>();
            // The descriptions of all non-null sub-mappings are concatenated in order; with no
            // sub-mappings the result is an empty array.
            if (SubMappings != null && SubMappings.Length > 0)
            {
                foreach (IOutputMapping subMapping in SubMappings)
                {
                    if (subMapping != null)
                        dataDescriptions.AddRange(subMapping.GetDataDescriptionForOutput());
                }
            }
            return dataDescriptions.ToArray();
        }
        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // each sub mapping is validated against a single element of the mapped list
            DataDescription elementData = mappedData.CloneData();
            // Clearing IsList on a clone lets each sub-mapping validate against one element
            // without changing the caller's description.
            elementData.IsList = false;

            // Each sub-mapping yields its own issue array, and these are flattened into one; a
            // null SubMappings gives no issues.
            return ArrayUtilities.ExpandLists<ValidationIssue>((SubMappings ?? new IOutputMapping[0]).Select(m => step.GetMappingInvalidIssues(elementData, m))).ToArray();
        }
        #endregion
    }
}
