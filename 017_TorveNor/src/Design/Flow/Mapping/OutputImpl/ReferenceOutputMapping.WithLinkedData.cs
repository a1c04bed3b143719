/*
 * Output mapping that stores a reference to the step result, not the value itself, under a
 * user-chosen data name. Its output description is a copy of the linked data description renamed
 * to that data name, and data-use checks and renames work on the dotted path of the name.
 */
using System;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using System.Linq;
using TorveNor.ServiceLayer.Services.ContextData;


namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    public class ReferenceOutputMapping : OutputMappingBase, IOutputMappingWithLinkedData
    {
        public ReferenceOutputMapping() : base(){}

        /// <summary>
        /// Throws for null; the parameterless constructor leaves the linked description null, yet
        /// GetDataDescriptionForOutput reads it once DataName is set.
        /// </summary>
        public ReferenceOutputMapping(DataDescription linkedData)
            : base()
        {
            if (linkedData == null)
            {
                throw new ArgumentNullException("linkedData");
            }

            this.linkedData = linkedData;
        }

        [WritableValue]
        private DataDescription linkedData;

        private String dataName;
        [WritableValue, EmptyStringRule("You must select a data name.", BreakLevel.Fatal)]
        public String DataName
        {
            get { return this.dataName; }
            // Null or whitespace values are ignored, so DataName cannot be cleared through this
            // setter; a real change raises the per-thread revalidation flag.
            set
            {
                if(string.IsNullOrWhiteSpace(value))
                    return;

                if (value != this.dataName)
                    ReRunFlowValidation = true;
                this.dataName = value;
            }
        }

        #region IOutputMappingWithLinkedData Members

        public DataDescription LinkedData
        {
            get { return this.linkedData; }
        }

        public override bool UsesData(string name)
        {
            // A mapping to "order.total" counts as using "order"; "orderId" does not.
            return this.DataName != null && (this.DataName == name || this.DataName.StartsWith(name + "."));
        }

        public override void ChangeDataName(string fromName, string toName)
        {
            // The rename goes through the DataName setter, so it raises the revalidation flag, and
            // a rename that would leave a whitespace or empty name is ignored.
            if (this.UsesData(fromName))
            {
                // Only the leading name is swapped; "ab.ab" renamed from "ab" to "cd" becomes
                // "cd.ab".
                this.DataName = toName + this.DataName.Substring(fromName.Length);
            }
        }

        #endregion

        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData,
                                       string flowId, string stepId, DataPair[] stepInputData)
        {
            // Without a data name, nothing is written to flow state.
            if (string.IsNullOrWhiteSpace(this.DataName))
            {
                return;
            }

            // The source description is the renamed copy of the linked data built by
            // GetDataDescriptionForOutput.
            DataDescription source = this.GetDataDescriptionForOutput() == null ? null : this.GetDataDescriptionForOutput().FirstOrDefault();
            if (source == null)
            {
                throw new LoggedException("no data description in mapping");
            }

            // The reference records the flow, step and result name, the description, the step's
            // inputs and the current result value.
            DataReference dataReference = new DataReference(flowId, stepId, resultValueName, source,
                                                            stepInputData, resultData[resultValueName]);

            // Flow state receives the reference object under DataName, not the raw result; for
            // DataName "order" the entry "order" holds the reference.
            overallData[this.DataName] = dataReference;
        }

        public override DataDescription[] GetDataDescriptionForOutput()
        {
            if (string.IsNullOrWhiteSpace(this.DataName))
            {
                return new DataDescription[0];
            }

            // Every listed property is copied from the linked data except Name, which becomes
            // DataName; linked data of type X with DataName "order" yields one description "order"
            // of type X.
            DataDescription description = new DataDescription();
            description.CanBeNull = this.linkedData.CanBeNull;
            description.HasReadableSubElements = this.linkedData.HasReadableSubElements;
            description.HasWritableSubElements = this.linkedData.HasWritableSubElements;
            description.IsList = this.linkedData.IsList;
            description.IsReadOnly = this.linkedData.IsReadOnly;
            description.Name = this.DataName;
            description.Type = this.linkedData.Type;
            description.NestedVariableName = this.linkedData.NestedVariableName;
            
            return new DataDescription[] { description };
        }

        public string OutcomeName { get; set; }

        public bool OutputDataIsList
        {
            get;
          set;
        }

        public string OutputDataName
        {
          get ; set ;
        }

        public string OutputDataTypeName
        {
            get;
          set;
        }

        public string OutputScenarioName
        {
          get ; set ;
        }

        public string StepName { get; set; }
    }
}
