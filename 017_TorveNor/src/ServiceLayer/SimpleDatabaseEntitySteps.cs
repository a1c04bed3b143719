/*
 * Exposes fetch, store, existence, count and delete operations for one ORM entity type as flow
 * steps. All of them go through a static DynamicORM instance, which, being a field of a generic
 * class, is shared per closed entity type.
 */
using System;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.ServiceLayer
{
	[ShapeImageAndColorProvider(null, "flow step images|list.svg")]
	public class SimpleDatabaseEntitySteps<T> where T : BaseORMEntity
	{
		internal static DynamicORM orm = new DynamicORM();

		private Type GetEntityType() => TypeUtilities.FindTypeByFullName(typeof(T).FullName, true);

		/// <summary>
		/// The ORM result is converted to T[] here or to T in FetchByID; the DataDescription flag
		/// is true where an array is returned and false for a single entity.
		/// </summary>
		public T[] FetchAll() => (T[]) SelveNo.ChangeType(orm.Fetch(GetEntityType()), new DataDescription(GetEntityType(), "Value", true),
			true, "Could not convert to {0}", typeof(T).Name);

		[ExcludeMethodAsDefault]
		public T FetchByID(string id) => (T) SelveNo.ChangeType(orm.Fetch(GetEntityType(), id), new DataDescription(GetEntityType(), "Value", false),
			true, "Could not convert to {0}", typeof(T).Name);

		[ExcludeMethodAsDefault]
		public void Delete(string id) => orm.Delete(GetEntityType(), id);

		[ExcludeMethodAsDefault]
		public void DeleteObject(T value) => value.Delete();

		public void Save(T value) => orm.Store(value);

		[ExcludeMethodAsDefault]
		public bool Exists(string id) => orm.Exists(id);

		public long GetCount() => orm.GetTotalCount(GetEntityType());

        public T GetEditCopy(T value)
        {
            return (T) value.GetEditCopy();
        }
    }
}
