/*
 * Static helpers that turn an entity-selection action into the entity types and picker settings a
 * picker needs. They also decide whether one entity may be picked, given a picker tree model's
 * types and filters.
 */
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using System;
using System.Linq;
using TorveNor.ServiceLayer.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public class EntityActionHandlerHelper
	{
		/// <summary>
		/// Explicit EntityTypeInfos take precedence over TypeNames. Type names become infos with
		/// only the name set. Returns null when both are null or empty.
		/// </summary>
		public static EntityTypeInfo[] BuildEntityTypes(BaseSelectEntityAction action)
		{
			EntityTypeInfo[] types = null;

			if (!ArrayUtilities.IsEmpty(action.EntityTypeInfos))
			{
				types = action.EntityTypeInfos;
			}
			else if (!ArrayUtilities.IsEmpty(action.TypeNames))
			{
				types = (from t in action.TypeNames
						 select new EntityTypeInfo
						 {
							 EntityTypeName = t
						 }).ToArray();
			}

			return types;
		}

		public static EntityPickerSettings BuildPickerSettings(BaseSelectEntityAction action, string currentFolderId)
		{
			var settings = new EntityPickerSettings()
			{
				 Title = action.Title ?? action.Name
				,CurrentFolderId = currentFolderId
				,RootFolderId = action.RootFolderID
				,ShowFolders = action.ShowFolders
				,ExpandFolders = action.ExpandFolders
				,Actions = action.Actions
				,EntityVisibility = action.EntityVisibility
				,FolderVisibility = action.FolderVisibility
			};

			// With no root folder, the picker expands the parent folder when a current folder is
			// given and the shared folder otherwise. The flag is ored into whatever the action
			// already set.
			if (string.IsNullOrEmpty(settings.RootFolderId))
			{
				if (!string.IsNullOrEmpty(settings.CurrentFolderId))
					settings.ExpandFolders |= PickerFolders.Parent;
				else
					settings.ExpandFolders |= PickerFolders.Shared;
			}

			return settings;
		}

		/// <summary>
		/// An entity qualifies only if some model type matches both its type name and its extension
		/// name exactly and the folder service's filter accepts it. Any exception, including one
		/// from a null type list, yields false.
		/// </summary>
		public static bool EntityCanBePicked(EntityHeaderData entity, EntityPickerTreeModel pickerModel)
		{
			try
			{
				if (!pickerModel.EntityTypeInfos.Any(t =>
						t.EntityTypeName == entity.TypeName && t.ExtensionTypeName == entity.ExtensionTypeName))
				{
					return false;
				}

				return ServiceHolder.FolderService.FilterEntity(UserContextHolder.GetCurrent(), entity.Id, pickerModel.Filters);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
