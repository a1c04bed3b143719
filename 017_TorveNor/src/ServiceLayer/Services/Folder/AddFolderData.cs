/*
 * Backs the Add Folder form. It holds the entered name, the root-or-not choice and optional
 * look-and-feel values, checks the name for path separators and for existing folders of the same
 * name, then creates the folder. The hidden properties CanAddRootFolder, HasAdvancedSettings and
 * ShowAdvancedSettings are named by the PropertyHiddenByValue attributes that govern which fields
 * appear. AddFolderFromData does no validation itself, so GetValidationIssues has to run before
 * it. AddFolderFromData then creates the folder, stores its LookAndFeel, sends a folder-added
 * client event and navigates the session to the folder.
 */
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Properties.Attributes;
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.Folder
{
	[ValidationRules]
	internal class AddFolderData : IValidationSource
	{
		/// <summary>
		/// Parent folder id, used for sub-folder creation and for the sibling-name check. It is
		/// ignored when AddAtRoot is true.
		/// </summary>
		private string inFolderId;
		/// <summary>
		/// Its full name is stored on the created folder, and the type is instantiated to ask
		/// whether it may be a root.
		/// </summary>
		private Type behaviorType;

		public AddFolderData(string inFolderId, Type behaviorType)
		{
			this.inFolderId = inFolderId;
			this.behaviorType = behaviorType;
		}

		private string folderName;
		[PropertyClassification(0, "Folder Name", new string[]{"Add Folder"})]
		[EmptyStringRule]
		public string FolderName
		{
			get
			{
				return this.folderName;
			}
			set
			{
				this.folderName = value;
			}
		}

		private bool addAtRoot;
		[PropertyHiddenByValue("CanAddRootFolder", true)]
		[PropertyClassification(1, "Add At Root", new string[]{"Add Folder"})]
		public bool AddAtRoot
		{
			get
			{
				return addAtRoot;
			}
			set
			{
				addAtRoot = value;
			}
		}
		/// <summary>
		/// The setter discards any value. The result is computed on every read.
		/// </summary>
		[PropertyHidden]
		public bool CanAddRootFolder
		{
			get
			{
				AbstractUserContext userContext = UserContextHolder.GetCurrent();
				// Without a current user context, root creation is never offered.
				if (userContext == null)
					return false;
				// Either portal-wide permission or membership in an allowed group opens the check,
				// but the behavior can still turn it off below.
				if (ModuleSettingsAccessor<PortalSettings>.Instance.AnyUserCreateRootFolder || GetAccessOfTheUserForRootFolder(userContext))
				{
					IFolderBehavior behaviorInstance = null;
					try
					{
						// If the behavior cannot be created, for example because it has no
						// parameterless constructor or does not implement IFolderBehavior, the
						// exception is swallowed and root creation is allowed.
						behaviorInstance = (IFolderBehavior)Activator.CreateInstance(behaviorType);
					}
					catch
					{

					}
					if (behaviorInstance != null)
					{
						// A null result means the behavior has no preference and falls through to
						// true; a value decides the outcome.
						if (behaviorInstance.CanBeRootFolder().HasValue)
						{
							return behaviorInstance.CanBeRootFolder().Value;
						}
					}
					return true;
				}
				return false;
			}
			set
			{

			}
		}

		[PropertyHiddenByValue("HasAdvancedSettings", true)]
		[PropertyClassification(2, "Show Advanced Settings", new string[]{"Add Folder"})]
		public bool ShowAdvancedSettings { get; set; }
		
		[PropertyHiddenByValue("ShowAdvancedSettings", true)]
		[PropertyClassification(0, "Color", new string[]{"Advanced", "Look and Feel"}), ColorPickerEditor]
		public string Color { get; set; }
		
		[PropertyHiddenByValue("ShowAdvancedSettings", true)]
		[PropertyClassification(1, "Thumbnail", new string[]{"Advanced", "Look and Feel"})]
		public ImageInfo Thumbnail { get; set; }
		
		[PropertyHiddenByValue("ShowAdvancedSettings", true)]
		[PropertyClassification(2, "Icon", new string[]{"Advanced", "Look and Feel"})]		
		public ImageInfo Icon { get; set; }
		
		[PropertyHidden]
		public bool HasAdvancedSettings
		{
			get
			{
				return IsDesignerProject;
			}
		}

		[PropertyHidden]
		public bool IsDesignerProject
		{
			get
			{
				// Full names are compared, so a type with the same full name from another assembly
				// also matches.
				return behaviorType.FullName == typeof (TorveNor.Design.DesignerProjectFolder).FullName;
			}
		}

		/// <summary>
		/// Returns true if any of the user's groups has an EntityName equal, by case-sensitive
		/// ordinal comparison, to an allowed group name. Once true, result never goes back to
		/// false. An empty allowed list gives false.
		/// </summary>
		public static bool GetAccessOfTheUserForRootFolder(AbstractUserContext userContext)
		{
			bool result = false;
			string[] createRootFolderAccess = ModuleSettingsAccessor<PortalSettings>.GetSettings().GroupsAllowedToCreateRootFolder;
			Group[] usergroups = userContext.GetAccount().GetGroupsForCurrentAccount();
			foreach (string item in createRootFolderAccess)
			{
				foreach (Group groupItem in usergroups)
				{
					if (groupItem.EntityName == item)
					{
						result = true;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Collects every issue found rather than stopping at the first. A null name produces no
		/// issue from this method.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> ret = new List<ValidationIssue>();
			if (folderName != null)
			{
				if (folderName.Contains("\\") || folderName.Contains("/"))
				{
					ret.Add(new ValidationIssue(
							this, "Folder Name cannot contain '/' or '\\'", null,
							BreakLevel.Fatal, "FolderName"));
				}
			}

			if (folderName != null)
			{
				// Uniqueness is checked where the folder will be created: among root folders when
				// AddAtRoot is set, otherwise among the children of inFolderId. Both lookups run
				// as SystemUserContext.
				if (AddAtRoot)
				{
					if (FolderService.Instance.GetRootFolderByName(new SystemUserContext(), FolderName) != null)
					{
						ret.Add(new ValidationIssue(
						this, "Root folder of this name already exists", null,
						BreakLevel.Fatal, "FolderName"));
					}
				}
				else
				{
					if (FolderService.Instance.GetFolderByParentIDAndName(new SystemUserContext(), inFolderId, FolderName) != null)
					{
						ret.Add(new ValidationIssue(
						this, "Folder of this name already exists", null,
						BreakLevel.Fatal, "FolderName"));
					}
				}
			}
			return ret.ToArray();
		}

		/// <summary>
		/// Creates the folder as the current user. The returned id is fetched back so that
		/// LookAndFeel can be keyed by FolderID, and LookAndFeel is stored even when Color,
		/// Thumbnail and Icon are unset.
		/// </summary>
		internal void AddFolderFromData()
		{
			string result;
			if (addAtRoot)
			{
				result = FolderService.Instance.CreateRootFolder(UserContextHolder.GetCurrent(), null, folderName, behaviorType.FullName);
			}
			else
			{
				result = FolderService.Instance.CreateSubFolder(UserContextHolder.GetCurrent(), null, folderName, behaviorType.FullName, inFolderId);
			}

			Folder f = new ORM<Folder>().Fetch(result);
			if (f != null)
			{
				LookAndFeel lookAndFeelObj = new LookAndFeel(f.FolderID, Color, Thumbnail, Icon);
				lookAndFeelObj.Store();
			}

			// The event is addressed to the root user context's account. ParentFolderId is null
			// for a root folder and inFolderId otherwise.
			ClientEventsService.SendEvent(UserContextHolder.GetRootUserContext().GetAccount().AccountID,
				FolderMessage.FolderChangeEventId,
				new FolderAddedMessage()
				{
					FolderId = result,
					ParentFolderId = addAtRoot ? null : inFolderId,
					TreeStructureImpact = true,
				});
			NavigateCurrentSession.NavigateToFolder(result);
		}
	}
}
