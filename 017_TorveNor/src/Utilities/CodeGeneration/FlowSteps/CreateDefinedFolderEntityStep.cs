/*
 * Saves a new folder entity of a defined type into a chosen folder. It adds a FolderId input to
 * the inherited inputs. Run checks the definition, runs validation rules on the incoming item plus
 * a check on the folder id, and throws a BusinessRuleException when any Fatal issue exists.
 * Otherwise it stores the item and returns its key as EntityId.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
    [Writable]
    public class CreateDefinedFolderEntityStep : CreateDefinedEntityStep<FolderEntityDataStructure>
    {
        public CreateDefinedFolderEntityStep(string definitionId)
            : base(definitionId)
        {

        }

        public CreateDefinedFolderEntityStep()
            : base()
        {
        }


        public override DataDescription[] InputData
        {
            get
            {
                return new List<DataDescription>(base.InputData)
                {
                    new DataDescription(typeof(string), "FolderId")
                    {
						EditorAttribute = new FolderPickerEditorAttribute()
                    }
                }.ToArray();
            }
        }

        public override ResultData Run(StepStartData data)
        {
            if (DataStructure == null)
            {
                throw new LoggedException("Cannot find Entity DataStructure " + this._definitionID);
            }

            AbstractFolderEntity saveItem = data.Data["Item to Create"] as AbstractFolderEntity;

            // Only Fatal issues block the save. Lesser issues from the rules engine are gathered
            // but otherwise ignored.
            List<ValidationIssue> validationIssues = ValidationEngine.RunRulesOnObject(saveItem).ToList();
            if (!data.Data.ContainsKey("FolderId") || String.IsNullOrEmpty(data.Data["FolderId"] as string))
            {
                validationIssues.Add(new ValidationIssue(this,
                    $"Folder Id cannot be left empty",
                    ""
                    , BreakLevel.Fatal,
                    "FolderId"));
            }

            string folderId = data.Data["FolderId"] as string;

            if (validationIssues.Any(w => w.Level == BreakLevel.Fatal))
            {
                string[] reasons = validationIssues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray();
                // Example: the reasons "Name required" and "Folder Id cannot be left empty" join
                // into two lines separated by a comma and a newline.
                string phrase = String.Join("," + Environment.NewLine, reasons);

                throw new BusinessRuleException($"Error running step {this.StepName} [{phrase}] in flow {Flow.Name}");

            }

            DynamicORM ORM = new DynamicORM();

            // The folder is set only after validation, so the rules run on the item as it arrived.
            saveItem.EntityFolderID = folderId;
            ORM.Store(saveItem);

            Dictionary<string, object> outputData = new Dictionary<string, object>();
            // The key is read after Store, so it holds whatever value the item has once stored.
            outputData["EntityId"] = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(saveItem, true);
            return new ResultData(RESULT_PATH, outputData);
        }



    }
}
