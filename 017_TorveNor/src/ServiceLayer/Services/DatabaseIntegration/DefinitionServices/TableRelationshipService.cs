using TorveNor.Data.ORMapper;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.ServiceLayer.Services.DatabaseIntegration.IntegrationDefinitions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.DefinitionServices
{
	/// <summary>
	/// Relationships between the tables and views of an integrated database; a database folder
	/// holds its own relationship definitions.
	/// </summary>
	[AutoRegisterService("TableRelationshipService", typeof(ITableRelationshipService))]
	public class TableRelationshipService : BaseEntityService<TableRelationshipDefinition>, ITableRelationshipService
	{
		public static ITableRelationshipService Instance
		{
			get
			{
				return (ITableRelationshipService)ServicesHolder.GetService<ITableRelationshipService>(delegate()
				{
					return new TableRelationshipService();
				});
			}
		}

		/// <summary>
		/// Whether the database folder already holds a relationship of this name.
		/// </summary>
		[UserCheck]
		public bool ExistsRelationship(AbstractUserContext context, String folderId, String name)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (folderId == null)
			{
				throw new ArgumentNullException("folderId");
			}
			return this.GetByFolderID(context, folderId).Any(r => r.EntityName == name);
		}

		[UserCheck]
		public TableRelationshipDefinition[] GetRelationships(AbstractUserContext context, string databaseId)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}
			if (databaseId == null)
			{
				throw new ArgumentNullException("databaseId");
			}
			return this.GetByFolderID(context, databaseId);
		}
	}
}
