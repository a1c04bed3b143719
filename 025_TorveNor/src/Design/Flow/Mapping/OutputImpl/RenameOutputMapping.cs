using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// The RenameOutputMapping
    /// 
    /// Maps the mapped value to an embedded variable
    /// </summary>
    [Writable]
    [ValidationRules]
    public sealed class RenameOutputMapping : OutputMappingBase, IValidationSource, IFlowAwareMapping, IOutputMappingWithLinkedData
    {
        #region Construction
        public RenameOutputMapping() : base()
        {

        }
        public RenameOutputMapping(DataDescription linkedData) : base()
        {
            if (linkedData == null)
                throw new ArgumentNullException("linkedData");

            this.linkedData = linkedData;
        }
        #endregion
        #region Properties
        /// <summary>
        /// DataName
        ///
        /// The name of the embedded variable that the mapped value will be stored in
        /// </summary>
        [WritableValue]
        [EmptyStringRule("You must select a data name.", BreakLevel.Fatal)]
        public string DataName
        {
            get { return dataName; }
            set
            {
                // Blank values are ignored, so an existing name survives an attempt to clear it.
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                if (value != dataName)
                {
                    ReRunFlowValidation = true;
                }
                dataName = value;
            }
        }
        #endregion

        #region Private Variables
        string dataName;
        #endregion

        #region IRenameOutputMapping
        [WritableValue]
        DataDescription linkedData;
        public DataDescription LinkedData { get { return this.linkedData; } }
        #endregion

        #region IOutputMapping
        public override bool UsesData(string name)
        {
            // "test" also matches "test.name", but not "tester".
            return (this.DataName != null) && (this.DataName == name || this.DataName.StartsWith(name + "."));
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if (UsesData(fromName))
            {
                // Only the leading fromName is changed; the rest of the name is kept.
                this.DataName = toName + this.DataName.Substring(fromName.Length);
            }
        }

        public override void DoMapping(string resultValueName, 
                                       FlowStateData overallData, 
                                       ResultData resultData,
                                       string flowId, 
                                       string stepId, 
                                       TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputData)
        {
                        
            if (String.IsNullOrWhiteSpace(this.DataName))
            {
                return;
            }
            // The result is stored under DataName instead of the step's result name.
            overallData[this.DataName] = resultData[resultValueName];
        }

        public override DataDescription[] GetDataDescriptionForOutput()
        {
            if (String.IsNullOrWhiteSpace(this.DataName))
            {
                return new DataDescription[0];
            }
            // This uses linkedData without a null check; only the constructor with an argument
            // guarantees it is set.
            return new DataDescription[]{new DataDescription(){
                                                CanBeNull = linkedData.CanBeNull,
                                                HasReadableSubElements = linkedData.HasReadableSubElements,
                                                HasWritableSubElements = linkedData.HasWritableSubElements,
                                                IsList = linkedData.IsList,
                                                IsReadOnly = linkedData.IsReadOnly,
                                                Name = this.DataName,
                                                Type = linkedData.Type,
                                                NestedVariableName = linkedData.NestedVariableName
                                            }};
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null rather than an empty array, meaning no step independent issues are
        /// reported.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            return null;
        }

        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            if (!String.IsNullOrEmpty(this.OutputDataTypeName) && !String.IsNullOrEmpty(this.DataName))
            {
                // Check to see that the DataName[s]'s are valid in the FlowStep
                if (step.InnerStep != null)
                {
                    // Each dotted segment is looked up in turn, with each match replacing the
                    // candidate set by its writable sub elements; e.g. "person.address" checks
                    // "person", then "address" inside it.
                    DataDescription[] flowData = FlowUtilities.GetDataDescriptionsForStep(step.InnerStep, DataDescriptionType.Write, true);             
                    string[] nestedElements = this.dataName.Split('.');
                    DataDescription previousDataDescription = null;
                    // traversing flow data elements
                    foreach (string nestedName in nestedElements)
                    {
                        // Check for the name in the rename mapping, inside of the flow data
                        DataDescription currDataDescription = flowData.FirstOrDefault(canidate => canidate.Name == nestedName);
                        if (currDataDescription == null)
                        {
                            // An unknown segment is an error only for dotted names; a plain name
                            // not found simply declares a new variable.
                            if (this.DataName.Contains(@"."))
                            {
                                if (previousDataDescription != null)
                                {
                                    return new ValidationIssue[] { new ValidationIssue(this, "Element " + nestedName + " is not a writeable element of " + previousDataDescription.Type.Name + " [" + this.dataName + "]") };
                                }
                                // If the name is not found in the flow data, and name is an element link, throw an error
                                return new ValidationIssue[] { new ValidationIssue(this, "Element " + nestedName + " is not found or not writable [" + this.dataName + "]") };
                            }
                            else
                            {
                                // If the name is not found in the flow data, and name is not an element link, break out, because the remaining element of mapping may just be new.
                                break;
                            }
                        }
                        else
                        {
                            previousDataDescription = currDataDescription;
                            DataDescriptionFactory ddf = DataDescriptionFactory.CreateFactory(currDataDescription);
                            flowData = ddf.GetDescriptions(DataDescriptionType.Write);
                        }
                    }
                    // if the flowData at end of traversal matches, don't worry about it, but if it exist and is different type, throw error
                    if (previousDataDescription != null && previousDataDescription.Type != null && mappedData != null && mappedData.Type != null)
                    {
                        // When both type names are equal, the longer type names are shown so the
                        // two types can be told apart.
                        if (!SelveNo.IsAssignableFrom(mappedData.Type, previousDataDescription.Type))
                            return new ValidationIssue[] {
                                            new ValidationIssue(this, previousDataDescription.Type.Name == mappedData.Type.Name ?
                                                string.Format("Type conversion from {0} to {1} is not allowed", previousDataDescription.Type.GetTypeName(), mappedData.Type.GetTypeName()) :
                                                string.Format("Type conversion from {0} to {1} is not allowed", previousDataDescription.Type.Name, mappedData.Type.Name) )};
                    }
                }
            }
            // Returns null, not an empty array, when there are no issues.
            return null;
        }
        #endregion
    }
}
