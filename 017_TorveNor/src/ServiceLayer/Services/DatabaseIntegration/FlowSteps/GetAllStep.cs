/*
 * Builds a select of every field in the step's table for its result-step base class, optionally
 * capped by a "Limit count" input. GetSqlStatement reads that input from the step data and sets
 * the statement's Top. It also records the limit in a writable field and clears that field when
 * the input is absent or null. InputData adds the limit input under the same name the statement
 * builder reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps
{
    [Writable]
    public class GetAllStep<T> : BaseResultStep<T>
        where T : BaseDatabaseTableDefinition
    {
        private const string TOP_VAR_NAME = "Limit count";

        /// <summary>
        /// Holds the limit from the most recent GetSqlStatement call, or null when that call had
        /// none.
        /// </summary>
        [WritableValue]
        private int? limitCount = null;

        public GetAllStep()
        {
        }

        public GetAllStep(string tableDefinitionId) : base(tableDefinitionId)
        {
        }

        public override ReturnSetSQLStatement GetSqlStatement(StepStartData data)
        {
            var selectStatement = new SimpleSelectStatement(this.TableDefinition.TableName, this.TableDefinition.SchemaName);
            selectStatement.Fields.AddRange(this.TableDefinition.Fields.Select(f => f.Name));
            // A missing key and a null value both mean no limit.
            if (data.Data.ContainsKey(TOP_VAR_NAME) && data.Data[TOP_VAR_NAME] != null)
            {
                // The cast unboxes the input, so a boxed int is required. For example, an input of
                // 10 sets both Top and limitCount to 10.
                selectStatement.Top = this.limitCount = (int)data.Data[TOP_VAR_NAME];
            }
            else
                this.limitCount = null;

            return selectStatement;
        }

        /// <summary>
        ///  Gets the input data that is needed for this step.
        /// </summary>
        /// <value>The input data.</value>
        public override DataDescription[] InputData
        {
            get
            {
                // The limit input is appended after the base inputs, under the name
                // GetSqlStatement looks up.
                return new List<DataDescription>(base.InputData)
                       {
                           new DataDescription(typeof (Int32), TOP_VAR_NAME, false, true)
                       }.ToArray();
            }
        }
        
        /// <summary>
        ///  A particular step has a name defined for display purposes.
        /// </summary>
        /// <value>The name of the step.</value>
        public override string StepName
        {
            get
            {
                return String.Format("Get all from {0}", this.TableDefinition != null ? TableDefinition.EntityName : string.Empty);
            }
        }
    }
}
