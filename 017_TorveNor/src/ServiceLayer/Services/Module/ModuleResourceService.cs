/*
 * Builds a dependency tree for one entity. GetDependencies makes the root node from the entity's
 * header, module, subtype and icon, and asks GetSubNodes for two levels of neighbours. GetSubNodes
 * reads recorded and declared dependencies in both directions and turns each one into a node
 * through ModuleResourceNode.Create, recursing on the entity at the other end.
 * BrowseDependenciesAction carries an entity type and id to an MVC handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Module
{
	/// <summary>
	/// Get the module resources within the system
	/// </summary>
	[AutoRegisterService("Module Resources", typeof(IModuleResourceService)), RegisterUser]
	public sealed class ModuleResourceService : IModuleResourceService
	{
		/// <summary>
		/// Resolved through ServicesHolder, which is given a factory that builds a new
		/// ModuleResourceService.
		/// </summary>
		public static IModuleResourceService Instance => ServicesHolder.GetService<IModuleResourceService>(() => new ModuleResourceService());

		#region IModuleResourceService Members

		public ModuleResourceNode GetDependencies(AbstractUserContext userContext, string entityType, string entityId)
		{
			// When the header or module resource lookup returns null, the node gets an empty
			// EntityName or ModuleName instead.
			EntityHeaderData entityHeaderData = new ORM<EntityHeaderData>().Fetch(entityId);
			RenroNix.ModuleResource moduleResource = RenroNix.ModuleResource.GetModuleResources(entityId);

			// A depth of 2 means the root's direct neighbours plus their neighbours; the nodes on
			// that second level have null Children.
			ModuleResourceNode moduleResourceNode = new ModuleResourceNode()
			{
				EntityId = entityId,
				EntityType = entityType,
				EntitySubType = GetSubType(entityId),
				EntityName = entityHeaderData != null ? entityHeaderData.EntityName : string.Empty,
				ModuleName = moduleResource != null ? moduleResource.ModuleName : string.Empty,
				NodeType = ModuleResourceNodeType.Main,
				Children = GetSubNodes(entityType, entityId, 2),
				Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), entityType, entityId, EntityImageType.Icon)
			};

			return moduleResourceNode;
		}

		/// <summary>
		/// Returns null when levels is 0 or less, and otherwise an array, possibly empty. Example
		/// with levels 2: each neighbour is expanded with 1 and its neighbours with 0, so the tree
		/// stops there. Recursion ends by this count alone, so a cycle from A to B back to A shows
		/// A again as a grandchild.
		/// </summary>
		internal static ModuleResourceNode[] GetSubNodes(string entityType, string entityId, int levels)
		{
			if (levels <= 0) return null;

			var results = new List<ModuleResourceNode>();

			// Null results are replaced by empty arrays so that every loop can run. Results come
			// in the order outgoing recorded, outgoing declared, incoming recorded, incoming
			// declared.
			var fromItems = RenroNix.ModuleResourceDependency.GetDependenciesFromObject(entityType, entityId) ?? new RenroNix.ModuleResourceDependency[0];

			foreach (RenroNix.ModuleResourceDependency mrd in fromItems)
			{
				ModuleResourceNode node = ModuleResourceNode.Create(mrd, ModuleResourceNodeType.From);

				// A From node stands for the dependency's target, so recursion continues from
				// ToEntity, while the To loops below recurse from FromEntity.
				node.Children = GetSubNodes(mrd.ToEntityType, mrd.ToEntityId, levels - 1);

				results.Add(node);
			}

			var fromDeclaredItems = RenroNix.ModuleResourceDependency.GetDeclaredDependenciesFromObject(entityType, entityId) ?? new RenroNix.DeclaredModuleResourceDependency[0];

			foreach (RenroNix.DeclaredModuleResourceDependency mrd in fromDeclaredItems)
			{
				ModuleResourceNode node = ModuleResourceNode.Create(mrd, ModuleResourceNodeType.From);

				node.Children = GetSubNodes(mrd.ToEntityType, mrd.ToEntityId, levels - 1);

				results.Add(node);
			}

			var toItems = RenroNix.ModuleResourceDependency.GetDependenciesToObject(entityType, entityId) ?? new RenroNix.ModuleResourceDependency[0];

			foreach (RenroNix.ModuleResourceDependency mrd in toItems)
			{
				ModuleResourceNode node = ModuleResourceNode.Create(mrd, ModuleResourceNodeType.To);

				node.Children = GetSubNodes(mrd.FromEntityType, mrd.FromEntityId, levels - 1);

				results.Add(node);
			}

			var toDeclaredItems = RenroNix.ModuleResourceDependency.GetDeclaredDependenciesToObject(entityType, entityId) ?? new RenroNix.DeclaredModuleResourceDependency[0];

			foreach (RenroNix.DeclaredModuleResourceDependency mrd in toDeclaredItems)
			{
				ModuleResourceNode node = ModuleResourceNode.Create(mrd, ModuleResourceNodeType.To);

				node.Children = GetSubNodes(mrd.FromEntityType, mrd.FromEntityId, levels - 1);

				results.Add(node);
			}

			return results.ToArray();
		}

		/// <summary>
		/// Maps the registered element types to a display subtype, checking in the fixed order
		/// Flow, Form, Rule, Page, Report and returning the first match. An element registered as
		/// both Form and Rule yields Form. No registration, or no match, gives an empty string.
		/// </summary>
		internal static string GetSubType(string entityId)
		{
			ElementRegistration elementRegistration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), entityId);
			if (elementRegistration != null)
			{
				// A null ElementAttribute is treated as an empty list, which falls through to the
				// empty string.
				var entityTypes = elementRegistration.ElementAttribute ?? new ElementType[0];
				if (entityTypes.Contains(ElementType.Flow) || entityTypes.Contains(ElementType.AgentFlow))
				{
					return "Flow";
				}

				if (entityTypes.Contains(ElementType.EndForm) || entityTypes.Contains(ElementType.Form) || entityTypes.Contains(ElementType.FormBackground))
				{
					return "Form";
				}

				if (entityTypes.Contains(ElementType.Rule) || entityTypes.Contains(ElementType.TruthTable))
				{
					return "Rule";
				}

				if (entityTypes.Contains(ElementType.Page))
				{
					return "Page";
				}

				if (entityTypes.Contains(ElementType.Report) || entityTypes.Contains(ElementType.FolderAwareReport))
				{
					return "Report";
				}
			}

			return string.Empty;
		}

		#endregion
	}

	#region DataContracts

	[System.Runtime.Serialization.DataContract]
	public sealed class ModuleResourceNode
	{
		/// <summary>
		/// Builds a node for the entity at the far end: From nodes take the To* fields and To nodes
		/// take the From* fields. Only From nodes get an ElementUsage, built from the source and
		/// target ids.
		/// </summary>
		internal static ModuleResourceNode Create(RenroNix.ModuleResourceDependency mrd, ModuleResourceNodeType type)
		{
			ModuleResourceNode node = new ModuleResourceNode()
			{
				EntityId = type == ModuleResourceNodeType.From ? mrd.ToEntityId : mrd.FromEntityId,
				EntityName = type == ModuleResourceNodeType.From ? mrd.ToEntityName : mrd.FromEntityName,
				EntityType = type == ModuleResourceNodeType.From ? mrd.ToEntityType : mrd.FromEntityType,
				NodeType = type
			};

			if (type == ModuleResourceNodeType.From)
			{
				node.ElementUsage = ElementUsageDto.Create(mrd.FromEntityId, mrd.ToEntityId);
			}

			// Each node makes its own module, icon and subtype lookups for the entity it displays.
			RenroNix.ModuleResource moduleResource = RenroNix.ModuleResource.GetModuleResources(node.EntityId);
			node.ModuleName = moduleResource == null ? string.Empty : moduleResource.ModuleName;



			node.Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), node.EntityType, node.EntityId, EntityImageType.Icon);
			node.EntitySubType = ModuleResourceService.GetSubType(node.EntityId);

			return node;
		}

		/// <summary>
		/// Same mapping for declared dependencies, except that no ElementUsage is set.
		/// </summary>
		internal static ModuleResourceNode Create(RenroNix.DeclaredModuleResourceDependency mrd, ModuleResourceNodeType type)
		{
			ModuleResourceNode node = new ModuleResourceNode()
			{
				EntityId = type == ModuleResourceNodeType.From ? mrd.ToEntityId : mrd.FromEntityId,
				EntityName = type == ModuleResourceNodeType.From ? mrd.ToEntityName : mrd.FromEntityName,
				EntityType = type == ModuleResourceNodeType.From ? mrd.ToEntityType : mrd.FromEntityType,
				NodeType = type
			};
			node.EntitySubType = ModuleResourceService.GetSubType(node.EntityId);
			RenroNix.ModuleResource moduleResource = RenroNix.ModuleResource.GetModuleResources(node.EntityId);
			node.ModuleName = moduleResource == null ? string.Empty : moduleResource.ModuleName;

			node.Icon = FolderService.Instance.GetImageForAnyEntity(UserContextHolder.GetCurrent(), node.EntityType, node.EntityId, EntityImageType.Icon);

			return node;
		}

		public ModuleResourceNode()
		{
		}

		#region Properties

		[System.Runtime.Serialization.DataMember]
		public string ModuleName { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string EntityId { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string EntityName { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string EntityType { get; set; }

		[System.Runtime.Serialization.DataMember]
		public ImageInfo Icon { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string EntitySubType { get; set; }

		[System.Runtime.Serialization.DataMember]
		public ElementUsageDto ElementUsage { get; set; }

		[System.Runtime.Serialization.DataMember]
		public ModuleResourceNodeType NodeType { get; set; }

		[System.Runtime.Serialization.DataMember]
		public ModuleResourceNode[] Children { get; set; }
		#endregion
	}
	#endregion

	#region Actions
	[System.Runtime.Serialization.DataContract]
	public class BrowseDependenciesAction : BaseActionType
	{
		[System.Runtime.Serialization.DataMember]
		public string EntityType { get; set; }

		[System.Runtime.Serialization.DataMember]
		public string EntityId { get; set; }

		/// <summary>
		/// Each property is assigned inside its check, so the value is set before validation. A
		/// null, empty or whitespace argument throws ArgumentNullException for either parameter.
		/// </summary>
		public BrowseDependenciesAction(string entityType, string entityId)
		: base("Browse Dependencies", string.Empty, "Dependencies")
		{
			if (string.IsNullOrWhiteSpace(EntityType = entityType))
				throw new ArgumentNullException(nameof(entityType));

			if (string.IsNullOrWhiteSpace(EntityId = entityId))
				throw new ArgumentNullException(nameof(entityId));

			// Only the MVC handler is set; the Silverlight, CLI and WebForm handlers are
			// explicitly null.
			SilverLightActionHandler = null;
			CLIActionHandler = null;
			WebFormActionHandler = null;
			MvcActionHandler = new MvcActionHandler("BrowseDependeciesActionHandler", false);
		}
	}
	#endregion
}
