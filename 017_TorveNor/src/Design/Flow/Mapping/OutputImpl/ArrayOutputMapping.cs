using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using System.Collections;
using TorveNor.Utilities;
using System.Linq;


namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    ///<summary>
    ///
    ///Takes an array of objects and sequentially maps each item through a contained mapping. This maintains item order as well as the ability to map each item with a different mapping.
    ///
    ///</summary>
    ///
    /// <seealso cref="IOutputMapping">
    ///
    /// This is the output mapping used by the system to package the data coming into the system.
    ///
    /// </seealso>
    /// <seealso cref="FlowStateData">
    ///
    /// This class is used by the system to package the data coming into the system.
    ///
    /// </seealso>
    /// <seealso cref="ResultData">
    ///
    /// This class is used by the system to package the data coming into the step.
    ///
    /// </seealso>
    /// <seealso cref="DataDescription">
    ///
    /// The data being mapped.
    ///
    /// </seealso>
    [Writable]
    [Obsolete("This mapping is no longer available in designers. Old flows will have this converted to First Element Mapping.")]
    public sealed class ArrayOutputMapping
        :
        OutputMappingBase,
        IFlowAwareMapping, IComplexOutputMapping, IOutputMappingWithLinkedData
    {

        [WritableValue]
        private DataDescription data;
        private IOutputMapping[] subMappings;
        /// <summary>
        /// The Mappings that are going to be contained in this mapping.
        /// </summary>
        [WritableValue]
        public IOutputMapping[] SubMappings
        {
            get { return subMappings; }
            set
            {
                // A change in the number of mappings changes which flow data is produced, so flow
                // validation is asked to run again; the first assignment, from null, never sets
                // the flag.
                if (subMappings != null && value != null && subMappings.Length != value.Length)
                    ReRunFlowValidation = true;
                subMappings = value;
            }
        }

        public ArrayOutputMapping()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">
        /// The Data to map.
        /// </param>
        public ArrayOutputMapping(DataDescription data)
        {
            this.data = data;
        }
        /// <summary>
        /// Does this class care about the value with the passed in name?
        /// </summary>
        /// <param name="name">
        /// The name of the value to check.
        /// </param>
        /// <returns>
        /// Property Setter: Can be either true or false.
        /// Property Getter: True if the class uses the value.
        /// </returns>
        public override bool UsesData(string name)
        {
            // A null or empty array of mappings uses no data.
            if (subMappings.IsNotEmpty())
            {
                foreach (IOutputMapping mapping in subMappings)
                {
                    if (mapping != null && mapping.UsesData(name))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// This function tells the mapping that it is being moved some where else.
        /// </summary>
        /// <param name="fromName">
        /// The originilal path of the flow data.
        /// </param>
        /// <param name="toName">
        /// The new path of the flow data.
        /// </param>
        public override void ChangeDataName(string fromName, string toName)
        {
            if (subMappings.IsNotEmpty())
            {
                Array.ForEach(subMappings, s => s?.ChangeDataName(fromName, toName));
            }
        }
        /// <summary>
        /// Gets the linked data
        /// </summary>
        public DataDescription LinkedData
        {
            get { return data; }
        }
        /// <summary>
        /// Maps the Array from step result to a Flow Variable through the inner mapping.
        /// </summary>
        /// <param name="resultValueName"></param>
        /// <param name="overallData"></param>
        /// <param name="resultData"></param>
        /// <param name="flowId"></param>
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, ServiceLayer.Services.ContextData.DataPair[] stepInputData)
        {
            if (SubMappings == null)
                return;


            ICollection resultList = resultData[resultValueName] as ICollection;
            // The list must hold at least one item per mapping; extra items are allowed and
            // ignored. Example: 2 mappings and a 3-item list map items 0 and 1.
            if (resultList != null && resultList.Count >= SubMappings.Length)
            {
                // We use this odd method, because it fits into the rest of the code that does lots of output mapping 
                // in a loop for an array.
                object[] resultItems = new object[resultList.Count];
                resultList.CopyTo(resultItems, 0);
                for (int i = 0; i < SubMappings.Length; i++)
                {
                    IOutputMapping mapping = SubMappings[i];
                    // Null entries leave their position unmapped while keeping later items at
                    // their own indexes.
                    if (mapping != null)
                    {
                        var item = resultItems[i];

                        ResultData component = new ResultData(resultData.ResultPath);
                        component[resultValueName] = item;
                        mapping.DoMapping(resultValueName, overallData, component, flowId, stepId, stepInputData);
                    }
                }
            }
            else
            {
                throw new InvalidOperationException("Flow variable is not a collection or doesn't have enough items.");
            }
        }
        /// <summary>
        ///  This property defines the data is being mapped.
        /// </summary>
        /// <returns></returns>
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            var parameters = new List<DataDescription>();
            var mappings = SubMappings;
            // Outputs from every sub-mapping are combined in the order of SubMappings.
            if (!mappings.IsEmpty())
            {
                foreach (IOutputMapping mapping in mappings)
                {
                    if (mapping != null)
                        parameters.AddRange(mapping.GetDataDescriptionForOutput());
                }
            }

            return parameters.ToArray();
        }

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // Every sub-mapping is validated against a single element described by an IsList=false
            // copy, and their issue lists are joined into one.
            DataDescription elementData = mappedData.CloneData();
            elementData.IsList = false;
            return ArrayUtilities.ExpandLists<ValidationIssue>((SubMappings ?? new IOutputMapping[0])
                .Select(m => Extenders.GetMappingInvalidIssues(step, elementData, m))).ToArray();
        }
    }
}
