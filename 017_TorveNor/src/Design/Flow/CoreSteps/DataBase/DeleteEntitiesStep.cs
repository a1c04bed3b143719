/*
 * Flow step that deletes the entities matched by the select statement that the base
 * AbstractFetchStep builds from the run data, then reports "Done". Validation adds a warning when
 * no query parameters are set, because the statement then carries no conditions.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System.Collections.Generic;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    [AutoRegisterStep("Delete Entities",  new string[] { "Database" })]
    [Writable]
    public class DeleteEntitiesStep : AbstractFetchStep
    {
       
        [PropertyHidden]
        public override bool FetchDeletedEntities
        {
            // Hidden and fixed at false, and the setter discards any value, so this step reports
            // false whatever a saved configuration assigns.
            get { return false; }
            set { }
        }

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get { return new OutcomeScenarioData[] { new OutcomeScenarioData("Done") }; }
        }


        public override ResultData Run(StepStartData data)
        {
            DynamicORM orm = new DynamicORM();

            CompositeSelectStatement statement = GetSelectStatementForCriteria(data);

            orm.Delete(GetEntityType(), statement, false, false);

            return new ResultData("Done");
        }


        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>(base.GetValidationIssues() ?? new ValidationIssue[0]);
            // This is raised as a warning, not an error, so the step can still run with no
            // conditions.
            if (ArrayUtilities.IsEmpty(QueryParams))
            {
                retVal.Add(new ValidationIssue(this, "You have not specified any conditions, and you are about to delete all the entities of '" + TypeName + "' type.", "", BreakLevel.Warning, "QueryParams"));
            }
            return retVal.ToArray();
        }
    }
}
