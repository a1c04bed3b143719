/*
 * Supplies the flow behaviour for flows whose folder carries an EntityActionsFolderExtention. When
 * declaring inputs, it resolves the entity type from that folder extension and, if no "Entity"
 * input of the matching type is declared, uses the input list ExtensionHelper builds for that
 * type. At run time it requires an ID in the first input or an "Entity" value, and when only the
 * ID is present it hands the state data to ExtensionHelper. Its fixed properties hide flow inputs,
 * constrain outputs, allow only synchronous steps, report no flow validation issues and are not
 * user settable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Data;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Flow behavior for flows that validate an entity.
    /// </summary>
    public class EntityValidationFlowBehaviour : DefaultFlowBehavior
    {
        public override DataDescription[] ProcessInputDeclaration(Design.Flow.Flow flow, DataDescription[] inputData)
        {
            var inputDataDesc = new List<DataDescription>(inputData);
            Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), flow.FolderId);
            EntityActionsFolderExtention folderExtension = folder.GetExtensionData<EntityActionsFolderExtention>();
            Type entityType = TypeUtilities.FindTypeByFullName(folderExtension.TypeName, true);

            //add the default input data if it isn't there
            if (!inputData.Any(i => i.Name == "Entity" && i.Type.Equals(SelveNo.GetDecisionsTypeByName(entityType))))
            {
                // The list from ExtensionHelper replaces the copy of the declared inputs entirely,
                // so what it returns for this type and these inputs is the whole result.
                inputDataDesc = new List<DataDescription>(ExtensionHelper.ProcessInputsForEntity(entityType, inputData));
            }
            return inputDataDesc.ToArray();
        }

        public override void ProcessInputValues(Design.Flow.Flow flow, FlowStateData data)
        {
            // The ID is read from the first declared data name, whatever that input is called. A
            // value that is not a string becomes null here.
            string id = data[data.DataNames[0]] as string;
            string folderID = flow.FolderId;
            // At least one of the two must be present: an empty ID with a null "Entity" value
            // stops the flow with an exception naming it.
            if (String.IsNullOrEmpty(id) && data["Entity"] == null)
                throw new Exception(String.Format("{0} does not have EntityID and Entity in the Input", flow.Name));

            // The folder lookup runs only when no "Entity" value is set, the flow declares inputs
            // and an ID was found.
            if (!data.ContainsValue("Entity") && flow.Input != null && flow.Input.Length > 0 && !String.IsNullOrEmpty(id))
            {
                Folder folder = FolderService.Instance.GetByID(new SystemUserContext(), folderID);
                EntityActionsFolderExtention folderExtension = folder.GetExtensionData<EntityActionsFolderExtention>();
                Type entityType = TypeUtilities.FindTypeByFullName(folderExtension.TypeName, true);

                ExtensionHelper.ProcessInputForEntity(entityType, data);
            }
        }

        public override bool ShowFlowInputs
        {
            get { return false; }
        }

        public override bool ConstrainFlowOutputs
        {
            get { return true; }
        }

        public override bool OnlySyncSteps
        {
            get { return true; }
        }

        public override ValidationIssue[] RunFlowValidation(Design.Flow.Flow flow)
        {
            return new ValidationIssue[0];
        }

        public override string Name
        {
            get { return "Entity Validation Behavior"; }
        }

        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
    }
}
