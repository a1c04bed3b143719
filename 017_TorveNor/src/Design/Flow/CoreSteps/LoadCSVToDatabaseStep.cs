/*
 * Defines a step that maps the rows of an input CSV file into ORM entities through its base class
 * and then inserts them into the database in one batch. The step has a single Done outcome however
 * many rows were inserted. Validation requires the chosen database type to be set, to carry a type
 * name and to resolve to a type implementing IORMEntity. Each failure is reported as fatal against
 * OutputType.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.Flow.CoreSteps.DataBase;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
    [AutoRegisterStep("CSV To Database Mapping", "InputFile", typeof(FileData), false, "Data", "Excel & CSV")]
    [Writable]
    public class LoadCSVToDatabaseStep : CSVListMappingStep, IValidationSource
    {

        #region Step Properties
        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] {
                    new OutcomeScenarioData("Done")
                };
            }
        }
        /// <summary>
        /// The override adds storage and classification attributes; reads and writes still go to
        /// the base property.
        /// </summary>
        [WritableValue]
        [PropertyClassification(0, "Database Type", "Data")]
        public override DecisionsType OutputType
        {
            get => base.OutputType;
            set => base.OutputType = value;
        }

        #endregion

        #region Execution

        public override ResultData Run(StepStartData data)
        {
            // we call the base first and let it do all it's logic (esp for FirstLineHeader and Filter)

            ResultData result = base.Run(data);
           
            // Takes the first data pair's value from the base result. When that value is missing
            // or not an IORMEntity array, nothing is inserted and the step still ends with Done.
            TorveNor.Data.ORMapper.IORMEntity[] items = result?.ToDataPairs()?.FirstOrDefault()?.OutputValue as TorveNor.Data.ORMapper.IORMEntity[];
            if (items != null)
            {
                // now we insert them in a batch
                new DynamicORM().BatchInsert(items, true);
            }
            return new ResultData("Done");
        }

        #endregion

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> list = new List<ValidationIssue>();
            
            // this assures that we have the type for this and it is correct
            if (this.OutputType == null)
            {
                list.Add(new ValidationIssue(this, "Database Type is Required", null, BreakLevel.Fatal, nameof(OutputType)));
            }
            else
            {
                // An empty type name is treated the same as a missing type.
                string typeName = OutputType.GetTypeName();
                if (string.IsNullOrEmpty(typeName))
                {
                    list.Add(new ValidationIssue(this, "Database Type is Required - No Type Name", null, BreakLevel.Fatal, nameof(OutputType)));
                }
                else
                {
                    // A name that resolves to no type and one that resolves to a type that is not
                    // an entity both produce the same message.
                    Type t = TypeUtilities.FindTypeByFullName(typeName, true);
                    if (t == null || typeof(IORMEntity).IsAssignableFrom(t) == false)
                    {
                        list.Add(new ValidationIssue(this, "Database Type must be an ORM Entity", null, BreakLevel.Fatal, nameof(OutputType)));
                    }
                }
            }
            // An empty array means the configuration passed every check.
            return list.ToArray();
        }
    }
}
