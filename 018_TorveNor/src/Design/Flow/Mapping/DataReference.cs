/*
 * Records where a mapped value came from: the flow, step and data name, the type description, and
 * the step's input pairs. It returns the mapped value through GetValue. Only those identifying
 * fields are marked WritableValue.
 */
using System;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
    [Writable]
    public class DataReference : AbstractDataReference
    {
        [WritableValue]
        private string flowId;
        [WritableValue]
        private string stepId;
        [WritableValue]
        private string dataName;
        [WritableValue]
        private DataDescription dataTypeInfo;
        [WritableValue]
        private DataPair[] stepInputData;
        
        /// <summary>
        /// This sentinel is shared by all instances and compared by reference, so it can never
        /// clash with a real mapped value.
        /// </summary>
        private static object NULL_OBJ = new Object();
        /// <summary>
        /// This field is not marked WritableValue. An instance built with the parameterless
        /// constructor keeps it as null, and GetValue then returns null as well.
        /// </summary>
        private object value;

        public override object GetValue()
        {
            return value == NULL_OBJ ? null : value;
        }

        /// <summary>
        /// Default constructor required for serializer.
        /// </summary>
        public DataReference()
        {
        }

        public DataReference(string flowId, string stepId, string dataName, DataDescription dataTypeInfo, DataPair[] stepInputData, object mappingValue)
        {
            this.flowId = flowId;
            this.stepId = stepId;
            this.dataTypeInfo = dataTypeInfo;
            this.stepInputData = stepInputData;
            this.dataName = dataName;
            // A null mapping value is replaced by a shared sentinel, which GetValue maps back
            // to null.
            if (mappingValue == null)
                this.value = NULL_OBJ;
            else
                this.value = mappingValue;
        }
	}
}
