/*
 * A flow step that deletes one record of the defined type by its key. Its only input is a string
 * named "Id". Run resolves the CLR type from the definition's DataTypeFullName, passes that type
 * and the id to DynamicORM.Delete, then exits on "Done".
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class DeleteDefinedEntityStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer where T : DefinedDataStructure
    {
        public DeleteDefinedEntityStep(string definitionId) : base(definitionId)
        {
        }

        public DeleteDefinedEntityStep()
        {
        }

        public override string StepName
        {
            get
            {
                string dataTypeName = GetDataStructure(false) == null ? ("not found " + _definitionID) : GetDataStructure(false).DataTypeName;
                return string.Format("Delete {0}", dataTypeName);
            }
        }

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();

                // This input is declared whether or not the definition resolves, so the step
                // always exposes "Id".
                data.Add(new DataDescription(new QuameVex(typeof(string)), "Id"));

                return data.ToArray();
            }
        }

        public ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
                throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);

            // A missing definition has already thrown above, so the type name read here comes from
            // a resolved definition.
            Type targetType = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, true);
            // This name must match the one declared in InputData; a non-string value becomes null
            // through the as cast.
            string value = data.Data["Id"] as string;

            DynamicORM orm = new DynamicORM();
            orm.Delete(targetType, value);

            return new ResultData(RESULT_PATH);
        }
    }
}
