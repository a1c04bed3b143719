using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
	/// <summary>
	/// Resolves any stored entity by id through the ORM; registered for BaseORMEntity, so every
	/// entity type without a fetcher of its own uses it.
	/// </summary>
	public class ORMPlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
	{
		/// <summary>
		/// With IncludeDeleted, logically deleted entities are found too.
		/// </summary>
		public bool IncludeDeleted { get; set; }

		public IPlatformEntity GetPlatformEntity(string id, Type type)
		{
			return new DynamicORM().Fetch(type, id, IncludeDeleted) as IPlatformEntity;
		}

		public void Initialize()
		{
			PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(BaseORMEntity), this);
		}
	}
}
