/*
 * Creates a folder that carries typed extension data, as a synchronous flow step tied to one
 * folder-extension data structure through the base class. InputData offers the parent folder,
 * name, description and extension-data inputs only when the structure's data type can be resolved.
 * Run validates the extension data and the folder name, and rejects a duplicate name unless the
 * extension data is an AbstractDefinedCase. It then saves the new folder and, depending on the
 * stored SendNotifications setting, raises client folder events. The new folder's id is returned
 * under "FolderId" on RESULT_PATH, matching the single outcome that OutcomeScenarios declares.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Form;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Actions;
namespace TorveNor.Utilities.CodeGeneration.FlowSteps
{
	[Writable]
	public class CreateDefinedFolderExtentionStep : BaseDefinedFolderExtensionStep, IDataConsumer, ISyncStep
	{
		/// <summary>
		/// Output key for the new folder's id, shared by Run and OutcomeScenarios so that the
		/// declared output and the returned dictionary agree.
		/// </summary>
		private const string OUTPUT_FOLDER_ID_NAME = "FolderId";

		/// <summary>
		/// Stored with the step through WritableValue, and read after the save to decide whether
		/// client events are raised and whether they mark a tree change.
		/// </summary>
		[WritableValue]
		private DefinedEventNotification sendNotifications;

		public CreateDefinedFolderExtentionStep(string definitionId) : base(definitionId)
		{ }

		public CreateDefinedFolderExtentionStep()
		{ }

		public override string StepName
		{
			get
			{
				// When the structure is unresolved the name shows the definition id instead, e.g.
				// "Create not found abc" for id "abc".
				return string.Format("Create {0}", DataStructure == null ? "not found " + this._definitionID : DataStructure.DataTypeName);
			}
		}

		public DataDescription[] InputData
		{ 
			get
			{
				var inputs = new List<DataDescription>();
				// If there is no structure, no type name, or a type that cannot be found, the step
				// advertises no inputs at all.
				if(this.DataStructure != null && !string.IsNullOrWhiteSpace(this.DataStructure.DataTypeFullName))
				{
					var extensionDataType = TypeUtilities.FindTypeByFullName(this.DataStructure.DataTypeFullName, true);
					if(extensionDataType != null)
					{
						// The parent id input is edited with a folder picker, and an empty value
						// later means the folder is created at the root.
						inputs.Add(new DataDescription(new QuameVex(typeof(string)), "ParentFolderID", false) { EditorAttribute = new FolderPickerEditorAttribute() });
						inputs.Add(new DataDescription(new QuameVex(typeof(string)), "FolderName"));
						inputs.Add(new DataDescription(new QuameVex(typeof(string)), "FolderDescription"));
						inputs.Add(new DataDescription(new QuameVex(extensionDataType), "ExtensionData"));						
					}
				}
				return inputs.ToArray();
			}
		}

		public ResultData Run(StepStartData data)
		{
			if(this.DataStructure == null)
				throw new LoggedException("Cannot find FolderExtension DataStructure " + this._definitionID);
				
			// The cast uses "as", so a value that is not AbstractEntityExtensionData arrives here
			// as null.
			var extensionData = data.Data["ExtensionData"] as AbstractEntityExtensionData;
			// Rule results are collected first and the folder-name check is appended, so one
			// exception can report every fatal issue together.
			var validationIssues = ValidationEngine.RunRulesOnObject(extensionData).ToList();
			string parentFolderID = string.Empty;
			string folderName = string.Empty;
			string folderDescription = string.Empty;
			
			
			// Either a missing key or a null, empty or non-string value counts as a fatal issue.
			if(!data.Data.ContainsKey("FolderName") || string.IsNullOrEmpty(data.Data["FolderName"] as string))
				validationIssues.Add(new ValidationIssue(this, "Folder Name cannot be left empty", "", BreakLevel.Fatal, "FolderName"));
			if(data.Data.ContainsKey("ParentFolderID"))
				parentFolderID = data.Data["ParentFolderID"] as string;
			if(data.Data.ContainsKey("FolderDescription"))
				folderDescription = data.Data["FolderDescription"] as string;

			
			// Only Fatal issues stop the step, and their reasons are joined with a comma and a
			// newline into one message.
			if(validationIssues.Any(w => w.Level == BreakLevel.Fatal))
			{
				var errors = validationIssues.Where(w => w.Level == BreakLevel.Fatal).Select(s => s.Reason).ToArray();
				
				throw new BusinessRuleException(String.Join("," +Environment.NewLine, errors));
			}

			// Read only after validation, so the key is known to exist and to hold a non-empty
			// string.
			folderName = data.Data["FolderName"].ToString();

			// The duplicate-name check is skipped when the extension data is an
			// AbstractDefinedCase. A true result from EnsureFolderName leads to an exception, and
			// an empty parent id asks for a root-level check.
			if (!typeof(AbstractDefinedCase).IsAssignableFrom(extensionData.GetType())) {
                if (FolderService.Instance.EnsureFolderName(UserContextHolder.GetCurrent(), parentFolderID, folderName, string.IsNullOrEmpty(parentFolderID))) {
                    if (string.IsNullOrEmpty(parentFolderID)) {
						throw new BusinessRuleException($"Folder with name '{folderName}' already exists in the Root");
                    }

                    // The parent is loaded with a SystemUserContext only so that its name can
                    // appear in the error message.
                    var parent = FolderService.Instance.GetByID(new SystemUserContext(), parentFolderID);
					throw new BusinessRuleException($"Folder with name '{folderName}' already exists in the folder '{parent.EntityName}'");
                }
            }
			
			var folder = new Folder(folderName, parentFolderID);
			// A fresh Guid id is set before saving, so the id that is returned is known without
			// reading the folder back.
			folder.FolderID = Guid.NewGuid().ToString();
			folder.EntityDescription = folderDescription;
			folder.ExtensionData = extensionData;
			// The behavior type name is the data type's full name with "FolderBehavior" appended,
			// e.g. "X.Invoice" becomes "X.InvoiceFolderBehavior".
			folder.FolderBehaviorType = this.DataStructure.DataTypeFullName + "FolderBehavior";

			FolderService.Instance.Save(UserContextHolder.GetCurrent(), folder);
			if(sendNotifications != DefinedEventNotification.DoNotSend)
			{
				// Two events are sent: one adds the new folder under its parent, and one marks the
				// parent (EntityFolderID) as changed. TreeStructureImpact is true only for
				// SendWithTreeChange.
				ClientEventsService.SendEvent(FolderMessage.FolderChangeEventId, new FolderAddedMessage { FolderId = folder.FolderID, ParentFolderId = folder.EntityFolderID, TreeStructureImpact = sendNotifications == DefinedEventNotification.SendWithTreeChange });
				ClientEventsService.SendEvent(FolderMessage.FolderChangeEventId, new FolderChangedMessage { FolderId = folder.EntityFolderID, TreeStructureImpact = sendNotifications == DefinedEventNotification.SendWithTreeChange });
			}
			
			var outputs = new Dictionary<string, object>();
			outputs[OUTPUT_FOLDER_ID_NAME] = folder.FolderID;

			return new ResultData(RESULT_PATH, outputs);
		}

		public override OutcomeScenarioData[] OutcomeScenarios
		{
			get
			{
				return new OutcomeScenarioData[] { new OutcomeScenarioData( RESULT_PATH, new DataDescription(new QuameVex(typeof(string)), OUTPUT_FOLDER_ID_NAME))};
			}
		}

		public DefinedEventNotification SendNotifications
		{
			get
			{
				return this.sendNotifications;
            }
			set
			{
				this.sendNotifications = value;
			}
		}
	}
}
