/*
 * A flow step that saves changes to an existing entity of the defined type. InputData declares
 * "Item to Edit", typed from the definition, and returns nothing when either the definition or its
 * CLR type cannot be found. Run gathers rule issues on the entity and adds one when the primary
 * key is blank. It throws a BusinessRuleException listing all fatal reasons before anything is
 * stored; otherwise it stores and exits on "Done". GetValidationIssues forwards the base issues
 * unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class EditDefinedEntityStep<T> : BaseDefinedDataStructureStep<T>, ISyncStep, IDataConsumer where T : DefinedDataStructure
    {
        public EditDefinedEntityStep(string definitionId) : base(definitionId)
        {
        }

        public EditDefinedEntityStep()
        {
        }

        public override string StepName
        {
            get
            {
                var dataTypeName = GetDataStructure(false) == null ? ("not found " + _definitionID) : GetDataStructure(false).DataTypeName;
                return string.Format("Edit {0}", dataTypeName);
            }
        }

        

        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> data = new List<DataDescription>();

                if (DataStructure != null)
                {
                    Type type = TypeUtilities.FindTypeByFullName(DataStructure.DataTypeFullName, false);
                    // An unresolved type is caught here, so the step declares no inputs instead of
                    // describing an unknown type.
                    if (type == null)
                    {
                        return data.ToArray();
                    }
                    data.Add(new DataDescription(new QuameVex(type), "Item to Edit"));                
                }
                return data.ToArray();                
            }           
        }

        public ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
                throw new LoggedException("Cannot find Entity DataStructure " + _definitionID);
            
            IORMEntity entity = data.Data["Item to Edit"] as IORMEntity;

            // The rule results are copied into a list so the key check below can be added to them.
            List<ValidationIssue> issues = ValidationEngine.RunRulesOnObject(entity).ToList();
            // The edited entity must carry a non-blank primary key, which is checked along with
            // the rule results.
            if (string.IsNullOrWhiteSpace(ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false)))
            {
                issues.Add(new ValidationIssue("ID field value cannot be null") );
            }
            // Fatal reasons are joined with a comma and a newline, the same format the base
            // ValidateEntity uses.
            if (issues.Any(w => w.Level == BreakLevel.Fatal))
            {
                var notPassed = issues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray();
                throw new BusinessRuleException(string.Join("," + Environment.NewLine, notPassed));
            }

            DynamicORM orm = new DynamicORM();
            orm.Store(entity);

            return new ResultData(RESULT_PATH);
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();                        
            ValidationIssue[] baseIssues = base.GetValidationIssues();
            // The base result is copied only when it is not null.
            if(baseIssues != null)
                issues.AddRange(baseIssues);            
            return issues.ToArray();
        }
                
    }
}
