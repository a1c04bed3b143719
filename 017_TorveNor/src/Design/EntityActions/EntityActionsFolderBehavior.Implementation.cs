using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.EntityActions;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.EntityActions
{
	/// <summary>
	/// Behavior of the configuration folder of an entity type: it holds the user actions, event
	/// flows, validation rules and description generators that extend the type named by the
	/// folder's EntityActionsFolderExtention.
	/// </summary>
	public class EntityActionsFolderBehavior : DesignerProjectFolder, IActionExtensionFolder
	{
		public override string GetFolderShortTypeName(Folder f)
		{
			return "Entity Configuration";
		}

		public override void AfterSave(AbstractFolderEntity folderEntity)
		{
			base.AfterSave(folderEntity);
			EnsurePageData(folderEntity.EntityFolderID, folderEntity);
		}

		/// <summary>
		/// Creation actions first, then selected base actions picked by name, then rule and page
		/// actions and, when the extended type resolves, the description customization actions.
		/// </summary>
		public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			BaseActionType[] baseActions = base.GetFolderActions(folder, proposedActions, types);

			actions.Add(new CreateEntityActionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary });
			actions.Add(new CreateEntityGroupActionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary });
			actions.Add(new CreateEntityBeforeSaveFlowAction(folder.FolderID));
			actions.Add(new CreateEntityAfterSaveFlowAction(folder.FolderID));
			actions.Add(new CreateEntityBeforeDeleteFlowAction(folder.FolderID));
			actions.Add(new CreateEntityAfterDeleteFlowAction(folder.FolderID));
			actions.Add(new CreateValidationEntityActionFlowAction(folder.FolderID));
			actions.Add(new CreateEntityValidationSimpleRuleAction(folder.FolderID));
			actions.Add(new CreateEntityValidationAdvanceRuleAction(folder.FolderID));
			actions.Add(new CreateFolderTransitionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary });

			var export = baseActions.FirstOrDefault((act) => { return act.Name == "Export"; });
			if (export != null)
			{
				actions.Add(export);
			}

			// Import is kept only when it is an ImportEntitiesAction.
			var import = baseActions.FirstOrDefault((act) => { return act.Name == "Import"; }) as TorveNor.ServiceLayer.Services.ImportExport.ImportEntitiesAction;
			if (import != null)
			{
				actions.Add(import);
			}

			actions.AddRange(baseActions.Where((act) => { return act.Name.Contains("Move To"); }));
			actions.AddRange(baseActions.Where((act) => { return act.Name.Contains("Permission"); }));
			actions.AddRange(baseActions.Where((act) => { return act.Name.Contains("Set Name"); }));

			actions.Add(new CreateActionRuleAction(folder.FolderID) { DisplayType = ActionDisplayType.Secondary });
			actions.Add(new CreatePageVisibiltyRuleAction(folder.FolderID) { DisplayType = ActionDisplayType.Secondary });

			actions.Add(new NavigateToFolderAction("Open Folder", "", "", folder.FolderID) { DisplayType = ActionDisplayType.Primary });

			EntityActionsFolderExtention extension = folder.ExtensionData as EntityActionsFolderExtention;
			Type extensionType = extension != null ? TypeUtilities.FindTypeByFullName(extension.TypeName, true) : null;
			if (extensionType != null)
			{
				CheckForAndAddDescriptionCutomizationActions(folder, actions, extensionType);
			}

			return actions.ToArray();
		}

		public override bool CanBeSetByUser()
		{
			return false;
		}

		/// <summary>
		/// Any cached entity change also clears the configuration extension cache, so extension
		/// lookups rebuild from fresh data.
		/// </summary>
		public override void UpdateCacheItem(Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
		{
			base.UpdateCacheItem(f, value, createIfNotExist);
			ConfigurationExtensionCache.ClearCache();
		}

		/// <summary>
		/// Gives a page registration its page data in the folder, so the page is listed there.
		/// Anything that is not a page registration, or a page that already has its data, is
		/// left alone. Page data ids derive from the page id, e.g. "X.page" gets "X.page.data".
		/// </summary>
		public static void EnsurePageData(string folderId, AbstractFolderEntity entity)
		{
			ElementRegistration registration = entity as ElementRegistration;
			if (registration == null || string.IsNullOrEmpty(folderId) || registration.ElementAttribute == null || !registration.ElementAttribute.Contains(ElementType.Page))
				return;

			PageData[] pages = Folder.GetEntitiesInFolder<PageData>(folderId) ?? new PageData[0];
			if (pages.Any(p => p.ConfigurationStorageID == registration.ComponentRegistrationId))
				return;

			PageData pageData = new PageData
			{
				EntityName = registration.EntityName,
				PageDataID = registration.ComponentRegistrationId + ".data",
				ConfigurationStorageID = registration.ComponentRegistrationId,
				EntityFolderID = folderId,
				Order = pages.Length
			};
			pageData.Store();
		}

		/// <summary>
		/// Gives the folder its entity event flows (before/after save and delete): each one the
		/// folder does not hold yet is created under the name its create action offers.
		/// </summary>
		public static void EnsureBaseFlows(Folder folder)
		{
			ElementRegistration[] registrations = folder.GetEntitiesOfType<ElementRegistration>() ?? new ElementRegistration[0];
			AbstractUserContext userContext = UserContextHolder.GetRootUserContext();
			IEntityActionsFolderService service = EntityActionsFolderService.Instance;

			if (!registrations.Any(r => r.BehaviorType == typeof(EntityBeforeSaveFlowBehavior).FullName))
				service.CreateEntityBeforeSaveFlow(userContext, folder.FolderID, "Before Save Flow", null);
			if (!registrations.Any(r => r.BehaviorType == typeof(EntityAfterSaveFlowBehavior).FullName))
				service.CreateEntityAfterSaveFlow(userContext, folder.FolderID, "After Save Flow", null);
			if (!registrations.Any(r => r.BehaviorType == typeof(EntityBeforeDeleteFlowBehavior).FullName))
				service.CreateEntityBeforeDeleteFlow(userContext, folder.FolderID, "Before Delete Flow", null);
			if (!registrations.Any(r => r.BehaviorType == typeof(EntityAfterDeleteFlowBehavior).FullName))
				service.CreateEntityAfterDeleteFlow(userContext, folder.FolderID, "After Delete Flow", null);
		}

		/// <summary>
		/// Offers a Generate Description flow and text merge for each description field of the
		/// type that has no generator yet.
		/// </summary>
		public static void CheckForAndAddDescriptionCutomizationActions(Folder folder, List<BaseActionType> actions, Type extensionType)
		{
			List<ElementRegistration> generators = new List<ElementRegistration>();
			generators.AddRange(ConfigurationExtensionCache.GetElementRegistrationsForType(extensionType, typeof(GenerateDescriptionFlowBehavior), false) ?? new List<ElementRegistration>());
			generators.AddRange(ConfigurationExtensionCache.GetElementRegistrationsForType(extensionType, typeof(GenerateDescriptionTextMergeBehavior), false) ?? new List<ElementRegistration>());

			foreach (GenerateDescriptionField field in Enum.GetValues(typeof(GenerateDescriptionField)))
			{
				if (generators.Any(g => g.GetExtensionData<DescriptionGeneratorExtensionData>()?.ForField == field))
					continue;
				actions.Add(new CreateGenerateDescriptionFlowAction(folder.FolderID, field));
				actions.Add(new CreateGenerateDescriptionTextMergeAction(folder.FolderID, field));
			}
		}
	}
}
