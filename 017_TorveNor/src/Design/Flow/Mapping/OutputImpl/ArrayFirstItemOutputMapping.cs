using System;
using System.Collections;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Service;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    ///<summary>
    ///
    ///Maps from an Array to first item in an Array, using contained mapping.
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
    [ValidationRules]
    public sealed class ArrayFirstItemOutputMapping
        :
        OutputMappingBase,
        IFlowAwareMapping, IOutputMappingWithLinkedData
    {

        [WritableValue]
        private DataDescription data;
        [NullRule]
        [WritableValue]
        public IOutputMapping SubMapping { get; set; }

        public ArrayFirstItemOutputMapping()
        {
        }
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="data">
        /// The Data to map.
        /// </param>
        public ArrayFirstItemOutputMapping(DataDescription data)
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
            return (this.SubMapping != null && this.SubMapping.UsesData(name));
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
            if (SubMapping != null)
            {
                SubMapping.ChangeDataName(fromName, toName);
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
        /// Maps the first item of an Array from step result to a Flow Variable through the inner mapping.
        /// </summary>
        /// <param name="resultValueName"></param>
        /// <param name="overallData"></param>
        /// <param name="resultData"></param>
        /// <param name="flowId"></param>
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, ServiceLayer.Services.ContextData.DataPair[] stepInputData)
        {
            // A mapping with no inner mapping does nothing, which differs from the empty-list case
            // that throws below.
            if (SubMapping == null)
                return;


            ICollection resultList = resultData[resultValueName] as ICollection;
            // An empty list or a value that is not a collection throws, because there is no first
            // item to map.
            if (resultList != null && resultList.Count > 0)
            {
                // We use this odd method, because it fits into the rest of the code that does lots of output mapping 
                // in a loop for an array.
                object[] resultItems = new object[resultList.Count];
                resultList.CopyTo(resultItems, 0);
                var firstItem = resultItems[0];

                // A fresh ResultData keeps the same result path but holds only the chosen element
                // under the same name, so the inner mapping sees one value, not the list.
                ResultData component = new ResultData(resultData.ResultPath);
                component[resultValueName] = firstItem;
                SubMapping.DoMapping(resultValueName, overallData, component, flowId, stepId, stepInputData);

            }
            else
            {
                throw new InvalidOperationException("Flow variable is not a collection or is empty.");
            }
        }
        /// <summary>
        ///  This property defines the data is being mapped.
        /// </summary>
        /// <returns></returns>
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            if (SubMapping == null)
                return new DataDescription[0];

            return SubMapping.GetDataDescriptionForOutput();
        }

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            if (SubMapping != null)
            {
                // The inner mapping is validated against one element, so a copy of the description
                // with IsList cleared is used and the caller's description stays as it was.
                DataDescription itemData = mappedData.CloneData();
                itemData.IsList = false;
                return Extenders.GetMappingInvalidIssues(step, itemData, SubMapping);
            }
            return new ValidationIssue[0];
        }
    }
}
