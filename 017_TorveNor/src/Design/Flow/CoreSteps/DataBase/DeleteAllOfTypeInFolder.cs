/*
 * Flow step that deletes the entities of the configured type whose entity_folder_id column equals
 * the "FolderId" input, then reports "Done". GetValidationIssues flags any chosen type that does
 * not derive from AbstractFolderEntity, since the delete filters on a folder column.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterStep("Delete All of Type In Folder", new string[] { "Database" })]
    [Writable]
    public class DeleteAllOfTypeInFolder : AbstractTypeStep, IDataConsumer, IValidationSource
    {
       
        public override bool ShowExtension
        {
            get { return false; }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") }; }
        }

        public override ResultData Run(StepStartData data)
        {
            DynamicORM orm = new DynamicORM();
            // The FolderId value is handed to the equality condition as received; InputData
            // declares it as a string.
            orm.Delete(this.GetEntityType(),
                new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, data.Data["FolderId"]));
            return new ResultData("Done");
        }

        public DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(typeof(string), "FolderId")
                };
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            // No issue is reported while no type is chosen yet, because GetEntityType then returns
            // null. Otherwise the type must be AbstractFolderEntity or a subclass of it.
            if (GetEntityType() != null && !typeof(AbstractFolderEntity).IsAssignableFrom(GetEntityType()))
            {
                return new[] { new ValidationIssue("Type must be a Folder Entity") };
            }
            return new ValidationIssue[0];
        }
    }
}
