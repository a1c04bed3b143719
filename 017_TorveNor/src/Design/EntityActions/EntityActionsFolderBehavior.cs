/*
 * Defines the designer folder that holds entity actions and configuration extensions for a folder
 * behavior type, plus the pieces around it. FolderBehaviorsFolderBehavior offers a dialog whose
 * edit object lists public folder behavior types; saving that dialog creates a
 * FolderBehaviorActionsFolderExtention folder through FolderBehaviorActionsFolderService. Inside
 * such a folder, FolderBehaviorActionsFolderBehavior builds the action menu, including adding
 * action flows that the service creates from a template or blank and tags with
 * FolderBehaviorActionFlowBehavior. PageVisibilityRuleBehavior runs registered rules to hide
 * pages, and SharedDataEditor creates a hidden companion edit flow on demand for shared action
 * flows.
 */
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
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.EntityActions
{
	/// <summary>
	/// Folder behavior for one configuration extension folder; it hides page setup, rebuilds the
	/// action list and clears configuration caches when the folder is saved or cached.
	/// </summary>
	public class FolderBehaviorActionsFolderBehavior:DesignerProjectFolder, IActionExtensionFolder
	{
		const string FOLDER_BEHAVIOR_ACTION_FLOW_TEMPLATE_ID = "1a6137ac-3e36-47e0-bc1a-5862dac36574";
		public override string GetFolderShortTypeName(Folder f)
		{
			return "Folder Extension Configuration";
		}

		protected override void SetupViewsForFolder(Folder folder, List<ViewPageData> viewPageDataList, bool processPages)
		{
			//Don't need page data
		}

		/// <summary>
		/// Runs the base save first, then ensures page data for the saved entity's folder.
		/// </summary>
		public override void AfterSave(AbstractFolderEntity folderEntity)
		{			
			base.AfterSave(folderEntity);
			EntityActionsFolderBehavior.EnsurePageData(folderEntity.EntityFolderID, folderEntity);
		}

		/// <summary>
		/// Builds the action list in a fixed order rather than passing base actions through: only
		/// Export, Import, Move To, Permission, Set Name and Create Page/Dashboard entries are
		/// taken from the base list, and the rest are new actions.
		/// </summary>
		public override BaseActionType[] GetFolderActions(TorveNor.ServiceLayer.Services.Folder.Folder folder, BaseActionType[] proposedActions, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>();
			BaseActionType[] baseActions = base.GetFolderActions(folder, proposedActions, types);
			
			actions.Add(new CreateFolderBehaviorActionFlowAction(folder.FolderID) { DisplayType = ActionDisplayType.Primary });

			// Export and Import are matched by exact name and at most one of each is kept.
			var exportDuplicate = baseActions.FirstOrDefault((act) => { return act.Name == "Export"; });
			if (exportDuplicate != null)
			{
				actions.Add(exportDuplicate);
			}

			// The Import match is also cast, so an action named Import that is not an
			// ImportEntitiesAction is dropped.
			var importDupup = baseActions.FirstOrDefault((act) => { return act.Name == "Import"; }) as TorveNor.ServiceLayer.Services.ImportExport.ImportEntitiesAction;

			if (importDupup != null)
			{
				actions.Add(importDupup);
			}

			// These three use a case-sensitive substring match, so every base action whose name
			// contains the text is added, in base order.
			actions.AddRange(baseActions.Where((act) => { return act.Name.Contains("Move To"); }));
			actions.AddRange(baseActions.Where((act) => { return act.Name.Contains("Permission"); }));
			actions.AddRange(baseActions.Where((act) => { return act.Name.Contains("Set Name"); }));

			actions.Add(new CreateActionRuleAction(folder.FolderID) { DisplayType = ActionDisplayType.Secondary });
			actions.Add(new CreatePageVisibiltyRuleAction(folder.FolderID) { DisplayType = ActionDisplayType.Secondary });

			#region Add Actions
			actions.Add(new TorveNor.ServiceLayer.Services.ConfigurationStorage.CreateFlowAction()
			{
				Name = "Add Create Action",
				BehaviorType = typeof(CreateEntityFlowBehavior).FullName,
				Category = null,
				SubCategory = null,
				DisplayType = ActionDisplayType.Primary
			});
			#endregion

			#region Create Page Actions
			// This query stays lazy, so each FirstOrDefault below and the AddRange further down
			// re-scan baseActions over the same array objects.
			var createPageActions = baseActions.Where((act) => { return act.Name == "Create Page/Dashboard"; });			

			// With exactly one matching base action, that instance is restyled in place and added
			// by the AddRange below. With zero or several matches, a new CreatePageAction is added
			// here and the AddRange still adds any base matches.
			if (createPageActions.Count() == 1)
			{
				createPageActions.FirstOrDefault().Name = "Create Page/Dashboard";
				createPageActions.FirstOrDefault().Category = "Create Page";
				createPageActions.FirstOrDefault().Filtered = false;
				createPageActions.FirstOrDefault().DisplayType = ActionDisplayType.Primary;
			}
			else
			{
				actions.Add(new TorveNor.ServiceLayer.Services.ConfigurationStorage.CreatePageAction()
				{
					Filtered = false,
					Category = "Create Page",
					Name = "Create Page/Dashboard",
					DisplayType = ActionDisplayType.Primary
				});
			}

			actions.Add( new AddEntityAction(typeof(PageData), "Add Existing Page", null, "Add Page", "Add Page To Folder"){
				RefreshScope = TorveNor.ServiceLayer.Actions.ActionRefreshScope.OwningFolder,
					ActionAddsType = typeof(PageData)
			});
			
			actions.Add(new AddEntityAction(typeof(WebPageData), "Add Embedded Web Page", null, "Create Page", "Add Page To Folder")
			{
				RefreshScope = TorveNor.ServiceLayer.Actions.ActionRefreshScope.OwningFolder,
				ActionAddsType = typeof(WebPageData)
			});
			
			actions.Add(new AddEntityAction(typeof(FlowPageData), "Add Flow (Form) Page", null, "Create Page", "Add Page To Folder")
			{
				RefreshScope = TorveNor.ServiceLayer.Actions.ActionRefreshScope.OwningFolder,
				ActionAddsType = typeof(FlowPageData)
			});

			//Add the create pages actions:
			actions.AddRange(createPageActions);
			#endregion

			#region Open Folder Actions
			actions.Add(new NavigateToFolderAction("Open Folder", "", "", folder.FolderID) { DisplayType = ActionDisplayType.Primary});
			actions.Add(new NavigateToFolderAction("Goto Actions Folder", "Goto Actions Folder", null, folder.FolderID) { IsDefaultGridAction = true });
			#endregion
			#region Delete Folder
			// The root behaviors folder never gets a delete action.
			if (folder.FolderID != "SYSTEM/FOLDERBEHAVIORS")
			{
				var user = UserContextHolder.GetCurrent();
				// Permissions are looked up under a system user context, but for the current
				// user's account, so the check reflects that account's effective rights.
				var permissions = FolderService.GetAccountEffectivePermissionInternal(new TorveNor.ServiceLayer.Utilities.SystemUserContext(),folder.FolderID, user.GetAccount().AccountID);
				// Bitwise test: the action appears only when the CanDelete flag is set in the
				// combined permissions.
				if ((permissions & TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanDelete) == TorveNor.ServiceLayer.Services.Folder.FolderPermission.CanDelete)
				{
					actions.Add(new YesNoAction("Delete Folder", "Deletes Folder", "Manage", new InvokeServiceMethod(FolderService.Instance.Delete), "Delete Folder", "Are you sure you want to delete this folder?") { RefreshScope = ActionRefreshScope.TreeAndOwningFolder });
				}
			}
			#endregion
			return actions.ToArray();
		}

		public override bool CanBeSetByUser()
		{
			return false;
		}

		/// <summary>
		/// After the base cache update, the configuration extension cache and the default dynamic
		/// view pages are cleared, so later lookups rebuild them with the changed extension.
		/// </summary>
		public override void UpdateCacheItem(TorveNor.ServiceLayer.Services.Folder.Folder f, AbstractFolderEntity value, bool createIfNotExist = true)
		{
			base.UpdateCacheItem(f, value, createIfNotExist);
			ConfigurationExtensionCache.ClearCache();
			DefaultFolderBehavior.DefaultDynamicViewPages.RemoveAll();
		}

		/// <summary>
		/// Allows this behavior on a root folder.
		/// </summary>
		public override bool? CanBeRootFolder()
		{
			return true;
		}
	}

	[AutoRegisterService("FolderBehaviorActionsFolderService", typeof(IFolderBehaviorActionsFolderService))]
	public class FolderBehaviorActionsFolderService:BaseExtensibleFolderService<FolderBehaviorActionsFolderExtention, FolderBehaviorActionsFolderBehavior>, IFolderBehaviorActionsFolderService
	{
		/// <summary>
		/// The first access registers a new service instance in ServicesHolder; later accesses
		/// return whichever instance is registered.
		/// </summary>
		public static new IFolderBehaviorActionsFolderService Instance
		{
			get
			{
				if (!ServicesHolder.ContainsService(typeof(IFolderBehaviorActionsFolderService)))
				{
					ServicesHolder.RegisterService(typeof(IFolderBehaviorActionsFolderService), new FolderBehaviorActionsFolderService());
				}
				return ServicesHolder.GetService<IFolderBehaviorActionsFolderService>();
			}
		}

		/// <summary>
		/// Creates a flow in the folder and returns its id. A non-empty templateId selects template
		/// creation; a null or empty one creates a blank flow.
		/// </summary>
		public string CreateFolderBehaviorActionFlow(AbstractUserContext userContext, string folderId, string name, string templateId)
		{
			if (string.IsNullOrEmpty(folderId))
			{
				throw new ArgumentException($"{nameof(folderId)} cannot be null nor empty", nameof(folderId));
			}

			if (string.IsNullOrEmpty(name))
			{
				throw new ArgumentException($"{nameof(name)} cannot be null nor empty", nameof(name));
			}

			string flowid = null;
			if (!string.IsNullOrEmpty(templateId))
			{
				flowid = ConfigurationStorageService.Instance.CreateFlowFromTemplate(userContext, folderId, name, templateId);
			} else
			{
				flowid = ConfigurationStorageService.Instance.CreateFlow(userContext, folderId, name);
			}

			// The stored object is re-read so its flow can be deserialized, given
			// FolderBehaviorActionFlowBehavior, re-serialized and saved back. If the lookup
			// returns null, a LoggedException is thrown and the flow id is not returned.
			var flowob = ConfigurationStorageService.GetInternal(userContext, flowid);
			if(flowob == null)
			{
				throw new LoggedException($"flow '{flowid}' was not created");
			}
			var flow = flowob.CreateObject<TorveNor.Design.Flow.Flow>();
			flow.SetFlowBehaviorType(typeof(FolderBehaviorActionFlowBehavior));
			var data = TorveNor.Design.ConfigurationStorage.ObjectGraphSerializer.Serialize(flow);
			ConfigurationStorageService.Instance.SaveWithConfigurationData(userContext, flowob, data);

			return flowid;
		}
	}

	/// <summary>
	/// Behavior for the folder that groups configuration extension folders; it inherits permissions
	/// and can appear in recents.
	/// </summary>
	public class FolderBehaviorsFolderBehavior : SystemFolderBehavior
	{
		public override FolderPermissionBehavior PermissionBehavior => FolderPermissionBehavior.InheritPermissions;
		public override bool CanBeRecent => true;

		public override bool CanBeSetByUser()
		{
			return false;
		}

		/// <summary>
		/// Keeps every base action and appends the add-extension dialog and the default grid
		/// navigation.
		/// </summary>
		public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, TorveNor.ServiceLayer.Actions.EntityActionType[] types)
		{
			List<BaseActionType> actions = new List<BaseActionType>(base.GetFolderActions(folder, proposedActions, types));

			#region Create Action Folders
			actions.Add(CreateAddFolderExtentionAction(folder));
			#endregion

			actions.Add(new NavigateToFolderAction("Goto Actions Folder", "Goto Actions Folder", null, folder.FolderID) { IsDefaultGridAction = true });
			return actions.ToArray();

		}

		/// <summary>
		/// Builds the edit dialog action with FolderId prefilled from the folder. On OK, labelled
		/// SAVE, CreateFolderBehaviorActionFolder receives the edited object. The cancel name is
		/// null.
		/// </summary>
		public static BaseActionType CreateAddFolderExtentionAction(Folder folder)
		{
			if (folder == null)
			{
				throw new ArgumentNullException(nameof(folder));
			}

			var action = new EditObjectAction(typeof(AddFolderBehaviorFolderEditObject), "Add Folder Actions And Configuration", "Add Folder Behavior Configuration Extension", null, "Add Folder Behavior Configuration Extension", new AddFolderBehaviorFolderEditObject() { FolderId = folder.FolderID }, CreateFolderBehaviorActionFolder);
			action.OkActionName = "SAVE";
			action.CancelActionName = null;
			action.CreateGalleryBehaviorIcon = "folder-actions-and-configuration";
			action.DisplayType = ActionDisplayType.Primary;
			return action;
		}

		/// <summary>
		/// The callback receives the dialog's object as a plain object, so the cast assumes it is
		/// always an AddFolderBehaviorFolderEditObject.
		/// </summary>
		private static void CreateFolderBehaviorActionFolder(AbstractUserContext usercontext, object obj)
		{
			AddFolderBehaviorFolderEditObject editObj = (AddFolderBehaviorFolderEditObject)obj;
			// TypeName has the list format built in FolderBehaviorsList. For example, "Foo
			// [A.B.Foo]" splits on both brackets into "Foo     ", "A.B.Foo" and "", so index 1 is
			// the full type name.
			string typeName = editObj.TypeName.Split('[', ']')[1];
			FolderBehaviorActionsFolderExtention extension = new FolderBehaviorActionsFolderExtention();
			extension.TypeName = typeName;
			// If the name does not resolve to a type, no folder is created and nothing is
			// reported. A resolved type yields a folder named, for example, "Foo Configuration
			// Extension".
			var ourtype = TypeUtilities.FindTypeByFullName(typeName);
			if (ourtype != null)
			{
				FolderBehaviorActionsFolderService.Instance.Create(usercontext, $"{ourtype.Name} Configuration Extension", "", editObj.FolderId, extension);
			}
		}
	}

	/// <summary>
	/// Dialog model for picking a folder behavior type; the chosen entry and target folder are
	/// serialized as data members.
	/// </summary>
	[ValidationRules]
	[System.Runtime.Serialization.DataContract]
	public class AddFolderBehaviorFolderEditObject : IValidationSource
	{
		[System.Runtime.Serialization.DataMember]
		[SelectStringEditor(nameof(FolderBehaviorsList), SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(0, "Type Name", "Customize Entity Behavior")]
		[RequiredProperty("Folder Behavior Name Must Be Specified")]
		public string TypeName
		{
			get;
			set;
		}

		[System.Runtime.Serialization.DataMember]
		[PropertyHidden]
		public string FolderId
		{
			get;
			set;
		}

		/// <summary>
		/// Options for the TypeName dropdown. Each type returned for DefaultFolderBehavior becomes
		/// its short name, five spaces, and its full name in brackets; the bracketed part is what
		/// later code extracts.
		/// </summary>
		[PropertyHidden(true)]
		[System.Runtime.Serialization.DataMember]
		public string[] FolderBehaviorsList
		{
			get
			{
				return TypeUtilities.FindAllPublicTypes(typeof(DefaultFolderBehavior)).Select((type) => { return type.Name + "     [" + type.FullName + "]"; }).ToArray();
			}
		}

		/// <summary>
		/// An empty TypeName yields no issue here and is left to the RequiredProperty attribute. A
		/// value lacking a bracketed part, or naming a type that cannot be found, yields a fatal
		/// issue on TypeName.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();

			if (!string.IsNullOrEmpty(TypeName))
			{
				string typeName = null;
				string[] typeNameArray = TypeName.Split('[', ']');
				// Split never returns null. With no brackets it returns one element, so the length
				// check leaves typeName null and the else branch reports the value.
				if (typeNameArray != null && typeNameArray.Length > 1)
				{
					typeName = typeNameArray[1];
				}

				if (!String.IsNullOrEmpty(typeName))
				{
					Type type = TypeUtilities.FindTypeByFullName(typeName);

					if (type == null)
					{
						issues.Add(new ValidationIssue(this, "Selected Type Is Not Valid", null, BreakLevel.Fatal, "TypeName"));
					}
				}
				else
				{
					issues.Add(new ValidationIssue(this, "Selected Type Is Not Valid", null, BreakLevel.Fatal, "TypeName"));
				}
			}

			return issues.ToArray();
		}
	}

	[System.Runtime.Serialization.DataContract]
	public class CreateFolderBehaviorActionFlowAction : SimpleCreateFlowAction
	{
		/// <summary>
		/// The create callback runs under the current user context and forwards the folder, name
		/// and template chosen in the create dialog to the service.
		/// </summary>
		public CreateFolderBehaviorActionFlowAction(string folderId) : base("Add Action", "Creates an Entity Action", null, "Create Entity Action", folderId, (info) => { return FolderBehaviorActionsFolderService.Instance.CreateFolderBehaviorActionFlow(UserContextHolder.GetCurrent(), info.FolderId, info.Name, info.TemplateId); }, null)
		{

		}
	}

	/// <summary>
	/// Rule behavior whose rules decide page visibility: a true result hides the page. Every
	/// user-editable option is switched off.
	/// </summary>
	public class PageVisibilityRuleBehavior : DefaultRuleBehavior
	{
		public override string Name => "Page Visibility Rule";

		public override string GetUserMessage(Rule r)
		{
			return "Return true to 'Filter Out' this page";
		}

		public override bool IsUserSettable => false;
		public override bool AllowUserToEditRuleInputData => false;
		public override bool CanChangeBehavior => false;
		public override bool CanLoadSampleSet => false;
		public override bool CanChangeRuleType => false;
		public override bool CanAllowActions => false;

		public override void OnBehaviorAssigned(Rule r)
		{
			r.AllowActions = false;
			base.OnBehaviorAssigned(r);
		}

		/// <summary>
		/// Keeps only the first declared input and adds PageName and Folder, matching the two pairs
		/// IsPageAllowed passes. If inputData is empty, the first entry is null.
		/// </summary>
		public override DataDescription[] ProcessInputDeclaration(Rule r, DataDescription[] inputData)
		{
			return new List<DataDescription>
			{
				inputData.FirstOrDefault(),
				new DataDescription(typeof (string), "PageName"),
				new DataDescription(typeof (Folder), "Folder")
			}.ToArray();
		}

		/// <summary>
		/// When the DoNotFilterAdmin setting is on, administrators see every page. Otherwise each
		/// rule registered for this folder's behavior type is checked.
		/// </summary>
		public static bool IsPageAllowed(Folder folder, string pageName)
		{
			if(ModuleSettingsAccessor<DesignerSettings>.GetSettings().DoNotFilterAdmin && UserContextHolder.GetCurrent().GetAccount().IsAdministrator())
			{
				return true;
			}
			// With no registrations, the loop is skipped and the page is allowed.
			List<ElementRegistration> regs = ConfigurationExtensionCache.GetElementRegistrationsForType(folder.GetFolderBehavior().GetType(), typeof(PageVisibilityRuleBehavior));
			if(regs != null && regs.Count > 0)
			{
				foreach(ElementRegistration reg in regs)
				{
					Rule r = RuleEngine.LoadRuleByID(reg.ComponentRegistrationId);

					var stateData = new TorveNor.ServiceLayer.Services.ContextData.DataPair[]
					{
						new TorveNor.ServiceLayer.Services.ContextData.DataPair("PageName", pageName),
						new TorveNor.ServiceLayer.Services.ContextData.DataPair("Folder", folder)
					};

					// Rules that fail their enabled check are skipped. Of the rest, the first rule
					// returning boolean true hides the page; false, null and non-boolean results
					// leave it allowed.
					if (r.IsEnabledAllRules(new FlowStateData(stateData)))
					{
						object result = false;
						result = RuleEngine.RunRule(reg.ComponentRegistrationId, stateData);

						if (result != null && result is bool && (bool)result)
						{
							//this page is NOT allowed
							return false;
						}
					}
				}
			}
			return true;
		}
	}

	/// <summary>
	/// Base for shared folder action flows; every flow using it gets an extra Folder input.
	/// </summary>
	public abstract class AbstractSharedFolderActionBehavior : DefaultFlowBehavior, IContextProviderFlowBehavior, IRegisterSharedFlow
	{
		public override string FavoritesAndRecentKey => "ActionFlow";
		public override bool IsUserSettable => true;

		public abstract AbstractRegisterSharedFlow RegisterSharedFlow(string flowId, string folderId, string[] stateNames);

		public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData)
		{
			return base.ProcessInputDeclaration(flow, inputData).Concat(new DataDescription[] { new DataDescription(typeof(Folder), "Folder") }).ToArray();
		}

		/// <summary>
		/// Exposes the flow's setup editor under "Setup" and the flow itself under NAME, so both
		/// can be resolved as context.
		/// </summary>
		public IContextProvider GetContextProvider(TorveNor.Design.Flow.Flow flow)
		{
			CompositeContextProvider contextProvider = new CompositeContextProvider();

			contextProvider.AddProvider("Setup", new ReflectionContextProvider(new SharedDataEditor(flow)));
			contextProvider.AddProvider(NAME, new ReflectionContextProvider(flow));

			return contextProvider;
		}
	}

	/// <summary>
	/// Setup editor for a shared action flow. It stores the use-edit-flow switch as extra data on
	/// the main flow and builds the companion edit flow on demand.
	/// </summary>
	internal class SharedDataEditor : System.ComponentModel.INotifyPropertyChanged
	{
		private TorveNor.Design.Flow.Flow mainFlow;
		public SharedDataEditor(TorveNor.Design.Flow.Flow f)
		{
			mainFlow = f;
		}

		[BooleanPropertyHidden("UseEditFlow", false)]
		[ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, typeof(EditSharedFlowBehavior), PickerActions.Edit)]
		[PropertyClassification(1, "Edit Flow", "Edit Flow Setup")]
		public string FlowId
		{
			// Reading this property can write storage: while UseEditFlow is on, a missing
			// registration with id main flow id plus ".edit" is created and saved before the id is
			// returned. While it is off, the result is null.
			get
			{
				if (UseEditFlow)
				{
					string id = mainFlow.Id + ".edit";
					var reg = new ORM<ElementRegistration>().Fetch(mainFlow.Id + ".edit");
					if (reg == null)
					{
						// create it
						var flow = new TorveNor.Design.Flow.Flow(mainFlow.Name + " Edit Flow");
						// The generated flow has a start step at (100,100) and two end steps,
						// "Save" at (300,100) and "Cancel" at (300,300), each with the matching
						// outcome.
						flow.AddStep(new TorveNor.Design.Flow.FlowStep(new TorveNor.Design.Flow.StepImplementations.StartStep())
						{
							X = 100,
							Y = 100
						});
						flow.AddStep(new TorveNor.Design.Flow.FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep()
						{
							OutcomeName = "Save"
						})
						{
							X = 300,
							Y = 100,
							Name = "Save"
						});
						flow.AddStep(new TorveNor.Design.Flow.FlowStep(new TorveNor.Design.Flow.StepImplementations.EndStep()
						{
							OutcomeName = "Cancel"
						})
						{
							X = 300,
							Y = 300,
							Name = "Cancel"
						});

						flow.SetFlowBehaviorType(typeof(EditSharedFlowBehavior));

						// The registration goes in the main flow's folder and is hidden, so it is
						// reached through this property and not listed as its own flow.
						ElementRegistration registration = new ElementRegistration();
						registration.EntityFolderID = mainFlow.Source.EntityFolderID;
						registration.Name = flow.Name;
						registration.ComponentRegistrationId = id;
						registration.ElementAttribute = new ElementType[] { ElementType.Flow };

						registration.Hidden = true;

						var data = TorveNor.Design.ConfigurationStorage.Attributes.WritableHelper.Write(flow);
						ConfigurationStorageService.Instance.SaveWithConfigurationData(UserContextHolder.GetCurrent(), registration, data);
					}
					return id;
				}
				return null;
			}
			// Assignments are ignored; the id is always derived from the main flow.
			set { }
		}

		[PropertyClassification(0, "Use Edit Flow", "Edit Flow Setup")]
		public bool UseEditFlow
		{
			// Any non-null "UseSetupFlow" extra data counts as on. Turning it off stores null, and
			// every assignment raises PropertyChanged.
			get
			{
				return mainFlow.GetExtraData("UseSetupFlow") != null;
			}
			set
			{
				if (value)
					mainFlow.SetExtraData("UseSetupFlow", true);
				else
					mainFlow.SetExtraData("UseSetupFlow", null);

				OnPropertyChanged("UseEditFlow");
			}
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}
}
