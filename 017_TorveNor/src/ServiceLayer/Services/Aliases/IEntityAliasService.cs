/*
 * WCF contract that maps string aliases to entity ids. It can add or remove an alias, list an
 * entity's aliases, or resolve an alias to its id. Removal needs only the alias, not the entity
 * id.
 */
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Aliases
{
	[ServiceContract]
	public interface IEntityAliasService : IBaseEntityService<EntityAlias>, IBaseEntityActivationService, IAuthenticatedService, IInitializable
	{
		[OperationContract]
		string GetEntityId(AbstractUserContext userContext, string alias);

		[OperationContract]
		void AddEntityAlias(AbstractUserContext userContext, string entityId, string alias);

		[OperationContract]
		string[] GetEntityAliases(AbstractUserContext userContext, string entityId);

		[OperationContract]
		void RemoveEntityAlias(AbstractUserContext userContext, string alias);
	}
}
