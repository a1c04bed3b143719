using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    /// <summary>
    /// Base for steps bound to one CSV data structure, found by its full type name either among
    /// the database stored CSV structures or among the flow CSV structures.
    /// </summary>
    [Writable]
    public abstract class CsvStructureBaseStep : BaseFlowAwareStep
    {
        [WritableValue]
        private string csvStructureDataTypeFullName;

        [WritableValue]
        private bool dbStored;

        protected CsvStructureBaseStep()
        {
        }

        protected CsvStructureBaseStep(string csvStructureDataTypeFullName, bool dbStored)
        {
            this.csvStructureDataTypeFullName = csvStructureDataTypeFullName;
            this.dbStored = dbStored;
        }

        public abstract string StepName { get; }

        /// <summary>
        /// The CSV structure of this step, or null when no structure has its type name.
        /// </summary>
        public ICsvDataStructure GetCsvDataStructure()
        {
            if (string.IsNullOrEmpty(this.csvStructureDataTypeFullName))
                return null;

            if (this.dbStored)
            {
                return EntityCache<CsvDatabaseStoredDataStructure>.GetCache().AllEntities
                    .FirstOrDefault(s => s != null && s.DataTypeFullName == this.csvStructureDataTypeFullName);
            }

            return EntityCache<CsvDataStructure>.GetCache().AllEntities
                .FirstOrDefault(s => s != null && s.DataTypeFullName == this.csvStructureDataTypeFullName);
        }

        /// <summary>
        /// The type generated for this step's CSV structure, or null without a structure.
        /// </summary>
        protected DecisionsType GetGeneratedCsvType()
        {
            ICsvDataStructure structure = GetCsvDataStructure();
            return structure == null ? null : DataStructureService.GetDecisionsTypeByFullName(structure.DataTypeFullName);
        }
    }
}
