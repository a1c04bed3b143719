using System;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// ReferenceOutputMapping
    /// prerequisites: property 'DataName' is set by user.
    /// In DoMapping, uses DataName and values from the Flow Engine, to add the
    /// DataReference object to the result data with the name = DataName.  If we are calling a flow within a Diagram,
    /// that means if DataName = test, the flow will NOT overwrite an existing 'test' variable from the RESULT
    /// 
    /// </summary>
    public class ReferenceOutputMapping : OutputMappingBase, IOutputMappingWithLinkedData
    {
        #region Construction
        public ReferenceOutputMapping() : base()
        {

        }
        /// <summary>
        /// A linked description is required because GetDataDescriptionForOutput copies its fields.
        /// </summary>
        public ReferenceOutputMapping(DataDescription linkedData) : base()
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
            get { return this.dataName; }
            set
            {
                // Blank values are silently dropped, so the name can never be cleared back to
                // empty once it is set.
                if (String.IsNullOrWhiteSpace(value))
                {
                    return;
                }

                if (value != this.dataName)
                {
                    ReRunFlowValidation = true;
                }
                this.dataName = value;
            }
        }
        #endregion

        #region Private Variables
        string dataName;
        #endregion

        #region IOutputMappingWithLinkedData
        [WritableValue]
        DataDescription linkedData;
        public DataDescription LinkedData { get { return this.linkedData; } }
        #endregion

        #region Methods
        public override bool UsesData(string name)
        {
            // "test" also matches "test.name", but not "tester".
            return this.DataName != null && (this.DataName == name || this.DataName.StartsWith(name + "."));
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            if (UsesData(fromName))
            {
                // Only the leading fromName is changed; the rest of the name is kept.
                this.DataName = toName + this.DataName.Substring(fromName.Length);
            }
        }

        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData,
                                       string flowId, string stepId, TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputData)
        {
            if (String.IsNullOrWhiteSpace(this.DataName))
            {
                return;
            }
            // The output description is built fresh on each call, so the reference carries the
            // type and list shape taken from the linked data.
            DataDescription dataDescription = this.GetDataDescriptionForOutput() == null ? null : this.GetDataDescriptionForOutput().FirstOrDefault();
            if (dataDescription == null)
                throw new Exception("no data description in mapping");

            // The variable holds a reference that records the flow, step, step inputs and result
            // value, not the bare value.
            DataReference dataReference = new DataReference(flowId, stepId, resultValueName, dataDescription, stepInputData, resultData[resultValueName]);
            overallData[this.DataName] = dataReference;
        }

        public override DataDescription[] GetDataDescriptionForOutput()
        {
            if (String.IsNullOrWhiteSpace(this.DataName))
            {
                return new DataDescription[0];
            }
            // Only the name differs from the linked data, so the output keeps the linked type,
            // list flag and nullability.
            return new DataDescription[]
            {
                new DataDescription()
                {
                    CanBeNull = linkedData.CanBeNull,
                    HasReadableSubElements = linkedData.HasReadableSubElements,
                    HasWritableSubElements = linkedData.HasWritableSubElements,
                    IsList = linkedData.IsList,
                    IsReadOnly = linkedData.IsReadOnly,
                    Name = this.DataName,
                    Type = linkedData.Type,
                    NestedVariableName = linkedData.NestedVariableName
                }
            };
        }
        #endregion
    }
}
