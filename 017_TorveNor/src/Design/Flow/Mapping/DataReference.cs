/*
 * Holds a lazily resolved reference to a named output of a flow step. The flow id, step id, data
 * name, type info and optional input pairs are marked WritableValue and so are persisted; the
 * cached value field is not. GetValue runs the referenced step only when nothing is cached and
 * reuses the cached result afterwards. A value passed to the full constructor fills the cache at
 * once, so such an instance never runs the step.
 */
using System.Linq;

using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.Mapping
{
    #region DataReference

    [Writable]
    public class DataReference : AbstractDataReference
    {
        #region private fields
        [WritableValue]
        private string flowId;
        [WritableValue]
        private string stepId;
        [WritableValue]
        private string dataName;
        [WritableValue]
        private DataDescription dataTypeInfo;
        [WritableValue]
        private TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputData;

        private object value;

        /// <summary>
        /// Sentinel held in value when the resolved result is null, so a null result counts as
        /// resolved and the step is not rerun on every call; GetValue turns it back into null
        /// before returning.
        /// </summary>
        private static object NULL_OBJ = new object();

        #endregion

        public override object GetValue()
        {
            if (value == null)
            {
                // The step is looked up from the flow engine by its stored ids, and only on a call
                // that finds the cache empty.
                FlowStep step = FlowEngine.GetFlow(this.flowId).GetStepById(this.stepId);
                if (step.WrappedStep is ISyncStep)
                {
                    ResultData result;
                    // Without stored input pairs the step runs with an empty input array.
                    // Otherwise each pair becomes a key/value entry made of its name and output
                    // value.
                    if (stepInputData == null)
                    {
                        result = step.RunStepInternal(null, null, new KeyValuePairDataStructure[] { }, null);
                    }
                    else
                    {
                        result =
                            step.RunStepInternal(
                                null,
                                null,
                                stepInputData
                                    .Select(dp => new KeyValuePairDataStructure(dp.Name, dp.OutputValue))
                                    .ToArray(),
                                null);
                    }
                    
                    // A result that lacks dataName is treated the same as a result whose value is
                    // null.
                    this.value = result.ContainsValue(dataName) ? result[dataName] : null;
                    if (value == null)
                    {
                        // use null object to differenciate between initilized to false and not initialized
                        this.value = NULL_OBJ;
                    }
                }
                else
                {
                    // Nothing is cached on this path, so a non-sync step raises this error on
                    // every call.
                    throw new LoggedException("Reference (step based) mapping is only allowed on 'sync' steps.  Use Reference (stored) mapping instead.");
                }
            }

            if (value == NULL_OBJ)
            {
                return null;
            }

            return value;
        }

        #region Constructors

        /// <summary>
        /// Leaves the cache empty, so the first GetValue call runs the step.
        /// </summary>
        public DataReference()
        { }

        public DataReference(string flowId, string stepId, string dataName, DataDescription dataTypeInfo, TorveNor.ServiceLayer.Services.ContextData.DataPair[] stepInputData, object mappingValue)
        {
            this.flowId = flowId;
            this.stepId = stepId;
            this.dataTypeInfo = dataTypeInfo;
            this.stepInputData = stepInputData;
            this.dataName = dataName;
            // Both branches fill the cache, so GetValue never executes the step for an instance
            // built here. A null mapping value is stored as the sentinel and read back as null.
            if (mappingValue == null)
            {
                // use null object to differenciate between initilized to false and not initialized
                this.value = NULL_OBJ;
            }
            else
            {
                this.value = mappingValue;
            }
        }

        #endregion
    }
    #endregion

    #region AbstractDataReference

    [Writable]
    public abstract class AbstractDataReference
    {
        /// <summary>
        /// Gets the value a structured reference or from the stored value
        /// </summary>
        public abstract object GetValue();
    }
    #endregion
}
