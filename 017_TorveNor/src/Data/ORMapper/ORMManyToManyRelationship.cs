/*
 * Loads and tracks the entities linked to an owner through a join table holding the owner key in
 * KeyMapsTo and the related key in RelatedKeyMapsTo. PreFetch or OnSaving records the owner key
 * and the ORM. The first read of Items or of the inherited list members then calls Fetch, which
 * reads the join rows through RawDataFetch and loads the entities. Items also converts entries to
 * edit copies when the owner is one. It swaps stale entries for the objects returned by
 * EnsureFresh, skipping that pass when the recorded schema generation is still current. With
 * multiple types allowed, each join row also carries a type-name column, and the keys are grouped
 * and fetched per type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TorveNor.Design;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
	public class ORMManyToManyRelationship<T> : AbstractORMContainerRelationship<T>, IORMManyToManyRelationship where T : IORMEntity
	{
		private static Log log = new Log("ORM");
		/// <summary>
		/// Shared by all instances; RawDataFetch always queries through this object, whatever ORM
		/// was recorded by PreFetch.
		/// </summary>
		private static DynamicORM dorm = new DynamicORM();

		private string joinTableName;
		private string keyMapsTo;
		private string relatedKeyMapsTo;
		private bool cascadingDeleteJoin = true;
		private bool cascadingDeleteRelatedObject = true;
		private bool allowMultipleTypes = false;
		private bool doNotIndex = false;

		private string tableRenamedFrom = null;
		private string keyMapsRenamedFrom = null;
		private string relatedKeyMapsRenamedFrom = null;
		/// <summary>
		/// Stays null until PreFetch or OnSaving runs; while it is null, Fetch leaves the
		/// collection empty.
		/// </summary>
		string ownerPK = null;
		private IAllowedTypesProvider allowedTypesProvider = null;
		/// <summary>
		/// Starts as the shared instance and is replaced by the ORM passed to PreFetch or OnSaving.
		/// </summary>
		private IORM orm = dorm;

		/// <summary>
		/// Key columns must be five characters shorter than the driver's identifier limit because
		/// RawDataFetch also reads a column named key plus "_type"; with a limit of 30, for
		/// example, a key name may have at most 25 characters.
		/// </summary>
		public ORMManyToManyRelationship(string joinTableName, string keyMapsTo, string relatedKeyMapsTo)
		{
			if (joinTableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong(string.Format("Name of joinTableName {0} is too long. Its length must be less then {1}", joinTableName, DynamicORM.DatabaseDriver.MaxLengthIndetifier));

			int keyMapsToMaxLength = DynamicORM.DatabaseDriver.MaxLengthIndetifier - "_type".Length;
			if (keyMapsTo.Length > keyMapsToMaxLength)
				throw new IdentifierIsTooLong(string.Format("Name of keyMapsTo {0} is too long. Its length must be less then {1}", keyMapsTo, keyMapsToMaxLength));
			
			if (relatedKeyMapsTo.Length > keyMapsToMaxLength)
				throw new IdentifierIsTooLong(string.Format("Name of keyMapsTo {0} is too long. Its length must be less then {1}", relatedKeyMapsTo, keyMapsToMaxLength));

			this.joinTableName = joinTableName;
			this.keyMapsTo = keyMapsTo;
			this.relatedKeyMapsTo = relatedKeyMapsTo;
		}

		public ORMManyToManyRelationship(string joinTableName, string keyMapsTo, string relatedKeyMapsTo, bool cascadingDeleteJoin, bool cascadingDeleteRelatedObject, bool allowMultipleTypes)
		{
			if (joinTableName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong(string.Format("Name of joinTableName {0} is too long. Its length must be less then {1}", joinTableName, DynamicORM.DatabaseDriver.MaxLengthIndetifier));

			int keyMapsToMaxLength = DynamicORM.DatabaseDriver.MaxLengthIndetifier - "_type".Length;
			if (keyMapsTo.Length > keyMapsToMaxLength)
				throw new IdentifierIsTooLong(string.Format("Name of keyMapsTo {0} is too long. Its length must be less then {1}", keyMapsTo, keyMapsToMaxLength));

			if (relatedKeyMapsTo.Length > keyMapsToMaxLength)
				throw new IdentifierIsTooLong(string.Format("Name of keyMapsTo {0} is too long. Its length must be less then {1}", relatedKeyMapsTo, keyMapsToMaxLength));

			this.joinTableName = joinTableName;
			this.keyMapsTo = keyMapsTo;
			this.relatedKeyMapsTo = relatedKeyMapsTo;
			this.cascadingDeleteJoin = cascadingDeleteJoin;
			this.cascadingDeleteRelatedObject = cascadingDeleteRelatedObject;
			this.allowMultipleTypes = allowMultipleTypes;
		}

		/// <summary>
		/// Chains with allowMultipleTypes set to true and restricts the related entities to the
		/// given types.
		/// </summary>
		public ORMManyToManyRelationship(string joinTableName, string keyMapsTo, string relatedKeyMapsTo, bool cascadingDeleteJoin, bool cascadingDeleteRelatedObject, Type[] types) :
			this(joinTableName, keyMapsTo, relatedKeyMapsTo, cascadingDeleteJoin, cascadingDeleteRelatedObject, true)
		{
			this.allowedTypesProvider = new CustomAllowedTypesProvider(types);
		}

		/// <summary>
		/// Also turns on multiple types; a null provider is rejected after the chained constructor
		/// has already run.
		/// </summary>
		public ORMManyToManyRelationship(string joinTableName, string keyMapsTo, string relatedKeyMapsTo, bool cascadingDeleteJoin, bool cascadingDeleteRelatedObject, IAllowedTypesProvider allowedTypesProvider) :
			this(joinTableName, keyMapsTo, relatedKeyMapsTo, cascadingDeleteJoin, cascadingDeleteRelatedObject, true)
		{
			if (allowedTypesProvider == null)
			{
				throw new ArgumentNullException("allowedTypesProvider");
			}
			this.allowedTypesProvider = allowedTypesProvider;
		}

		public string JoinTableName
		{
			get { return joinTableName;}
			set { joinTableName = value;}
		}

		public string KeyMapsTo
		{
			get { return keyMapsTo;}
			set { keyMapsTo = value;}
		}

		public string RelatedKeyMapsTo
		{
			get { return relatedKeyMapsTo;}
			set { relatedKeyMapsTo = value;}
		}

		public bool CascadingDeleteJoin
		{
			get { return cascadingDeleteJoin; }
			set { cascadingDeleteJoin = value; }
		}

		public bool CascadingDeleteRelatedObject
		{
			get { return cascadingDeleteRelatedObject; }
			set { cascadingDeleteRelatedObject = value; }
		}

		public override bool AllowMultipleTypes
		{
			get => allowMultipleTypes;
			set => allowMultipleTypes = value;
		}

		public string TableRenamedFrom
		{
			get => tableRenamedFrom;
			set => tableRenamedFrom = value;
		}

		public string KeyMapsRenamedFrom
		{
			get => keyMapsRenamedFrom;
			set => keyMapsRenamedFrom = value;
		}

		public string RelatedKeyMapsRenamedFrom
		{
			get => relatedKeyMapsRenamedFrom;
			set => relatedKeyMapsRenamedFrom = value;
		}

        /// <summary>
        /// With multiple types allowed and no provider set, the first read creates one covering
        /// typeof(T) and its subclasses and keeps it.
        /// </summary>
        public override IAllowedTypesProvider AllowedTypesProvider
        {
            get
            {
                if (AllowMultipleTypes && allowedTypesProvider == null)
                {
					allowedTypesProvider = new AllSubClassesProvider(typeof(T));
				}
                return allowedTypesProvider;
            }
        }

        public override void Fetch()
		{
			// Without an owner key or ORM there is nothing to query, so the list is emptied and
			// marked as loaded, and its checksum becomes the baseline.
			if (this.ownerPK == null || this.orm == null)
			{
				data.Clear();
				this.wasFetched = true;
				base.Fetch();
				return;
			}

			object[] fetchedData = this.RawDataFetch(this.ownerPK);

			List<T> newList = new List<T>();
            foreach (T dbObj in fetchedData)
            {
				// call CalculateInitialCheckSum to make the objects compatible with the ORM. 
				if (dbObj != null)
					dbObj.CalculateInitialCheckSum();
				// When the owner is an edit copy, loaded items that are not edit copies are
				// replaced by their edit copies, so the owner never holds shared originals.
				if (dbObj != null && this.OwnerIsEditCopy && !dbObj.IsEditCopy())
                {
					newList.Add((T)dbObj.GetEditCopy());
                }
                else
                {
					newList.Add(dbObj);
				}
            }
			// The list is replaced, not refilled, and base.Fetch records the checksum of the new
			// contents, so IsDirty is false right after loading.
			this.data = newList;
			this.wasFetched = true;
			base.Fetch();
		}

		/// <summary>
		/// Returns the related entities for one owner key without touching the cached list. With a
		/// single type, it reads the related keys from the join table and fetches them as T.
		/// Otherwise, it also reads each row's type name and fetches each type's keys separately,
		/// so the result is grouped by type.
		/// </summary>
		public object[] RawDataFetch(string ownerPKValue)
		{
			if (!allowMultipleTypes)
			{
				SimpleSelectStatement ss = new SimpleSelectStatement(JoinTableName);
				ss.Fields.Add(RelatedKeyMapsTo);
				FieldWhereCondition condition = new FieldWhereCondition(KeyMapsTo, QueryMatchType.Equals, ownerPKValue);
				condition.FieldConverter = ORMHelper.GetKeyFieldConverter();
				AndWhereSet where = new AndWhereSet(new WhereCondition[] { condition });
				ss.WhereSets.Add(where);

				// Only one type
				List<string> keys = ORMHelper.FetchIDs(dorm, ss);
				// No join rows means no fetch call and an empty array.
				if (keys.Count > 0)
				{
					object[] result = dorm.Fetch(typeof(T), keys.ToArray(), false, true);
					return result;
				}
				else
				{
					return new object[0];
				}
			}
			else
			{
				SimpleSelectStatement ss = new SimpleSelectStatement(JoinTableName);
				ss.Fields.Add(RelatedKeyMapsTo);
				// The companion type column holds the full type name of the related entity stored
				// in that row.
				ss.Fields.Add(RelatedKeyMapsTo + "_type");
				FieldWhereCondition condition = new FieldWhereCondition(KeyMapsTo, QueryMatchType.Equals, ownerPKValue);
				condition.FieldConverter = ORMHelper.GetKeyFieldConverter();
				AndWhereSet where = new AndWhereSet(new WhereCondition[] { condition });
				ss.WhereSets.Add(where);

				// Maps each type name to the list of related keys read for it; each key value is
				// cast to string.
				Hashtable types = new Hashtable();
				foreach (DataRow row in dorm.RunQuery((ReturnSetSQLStatement)ss).Tables[0].Rows)
				{
					var type = row[RelatedKeyMapsTo + "_type"] as string;
					ArrayList list = null;
					if (types.ContainsKey(type))
						list = types[type] as ArrayList;
					else
						list = new ArrayList();
					list.Add((string)row[RelatedKeyMapsTo]);
					types[type] = list;
				}

				ArrayList result = new ArrayList();
				foreach (string typename in types.Keys)
				{
					// A type name is fetched only when this lookup succeeds.
					var type = TypeUtilities.FindTypeByFullName(typename, true);
					if (type != null)
					{
						string[] data = (string[])((ArrayList)types[typename]).ToArray(typeof(string));
						Array o = dorm.Fetch(type, data, false, true);
						result.AddRange(o);
					}
					else
					{
						// If the name cannot be resolved at all, the rows are logged and skipped;
						// if it resolves only in this second lookup, loading fails with an
						// exception.
						if(TypeUtilities.FindTypeByFullName(typename, false) == null)
						{
							log.Warn("Fetching Join Record :: type {0} was not found. Table : {1}", typename, joinTableName);
							continue;
						}
						else
						{
							throw new LoggedException(string.Format("Fetching Join Record :: type {0} is not an orm type.", typename));
						}
						
					}
				}

				return result.ToArray();
			}
		}
		
		/// <summary>
		/// Prepares lazy loading for a newly read owner: it records the ORM and owner key and
		/// discards the list and checksum, so the next access calls Fetch.
		/// </summary>
		public override void PreFetch(IORM orm, IORMEntity owner, DataRow dataValueOfOwner)
		{
			this.orm = orm;
			this.ownerPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(owner, true);
			this.wasFetched = false;
			data = new List<T>();
			checkSum = null;
		}

		/// <summary>
		/// Reads the list as it stands and never starts a fetch; CalculateCheckSum relies on this.
		/// </summary>
		public IORMEntity[] GetItems()
		{
			return data.ToArray() as IORMEntity[];
		}

		/// <summary>
		/// Returns a snapshot of the related entities after loading, edit-copy conversion and a
		/// freshness pass. When the pass finds a logically deleted or replaced item, it stores the
		/// corrected list back into data.
		/// </summary>
		public T[] Items
		{
			get
			{
				bool hasRefChanged = false;
				if (!WasFetched())
				{
					Fetch();
				}

				long ownerSchemaGeneration = long.MinValue;

				var cleanContainer = new List<T>(data.ToArray());
				if(cleanContainer.Count == 0)
				{
					return cleanContainer.ToArray();
				}

				// Items that are not edit copies are swapped for edit copies, and the converted
				// list is written back to data.
				if (this.OwnerIsEditCopy)
				{
					var anyNotEditCopy = cleanContainer.Any(d => !d.IsEditCopy());
                    if (anyNotEditCopy)
                    {
                        List<T> tempList = new List<T>();
                        foreach (var entity in cleanContainer)
                        {
                            if (entity.IsEditCopy())
                            {
								tempList.Add(entity);
                            }
                            else
                            {
								tempList.Add((T)entity.GetEditCopy());
                            }
                        }
						data = tempList;
						cleanContainer = new List<T>(data.ToArray());
                    }
				}

				// For an edit-copy owner, the list is returned without any freshness check.
				if (this.OwnerIsEditCopy)
				{
					return cleanContainer.ToArray();
				}

				// Unless a check is forced locally or globally, the pass is skipped when freshAsOf
				// matches the current schema generation of the item types.
				if (!forceFreshCheck
					&& !Design.ConfigurationStorage.DataGraph.ForceReferenceUpdates)
				{
					if (!allowMultipleTypes)
					{
						ownerSchemaGeneration = DynamicORM.GetCurrentGeneration(typeof(T));
						if (this.freshAsOf == ownerSchemaGeneration)
						{
							return cleanContainer.ToArray();
						}
					}
					else
					{
						var grpByTypes = cleanContainer.GroupBy(x => x.GetType()).ToArray();

						if (grpByTypes.Length == 1)
						{
							ownerSchemaGeneration = DynamicORM.GetCurrentGeneration(grpByTypes.FirstOrDefault().Key);
							if (this.freshAsOf == ownerSchemaGeneration)
							{
								return cleanContainer.ToArray();
							}
						}
                        else
                        {
							// With several runtime types, every type's generation must be no
							// greater than freshAsOf. For example, with freshAsOf 5 and types at
							// generations 5 and 7, the pass runs and the highest generation, 7, is
							// recorded.
							bool everythingUpToDate = true;
                            foreach (var grp in grpByTypes)
                            {
								var currentGeneration = DynamicORM.GetCurrentGeneration(grp.Key);
                                if (this.freshAsOf < currentGeneration)
                                {
									everythingUpToDate = false;
                                }
                                if (currentGeneration > ownerSchemaGeneration)
                                {
									ownerSchemaGeneration = currentGeneration;
                                }
                            }
							if(everythingUpToDate)
                            {
								return cleanContainer.ToArray();
							}
                        }
					}
				}

				foreach (T d in cleanContainer.ToArray())
				{
					// Still unset only when the early checks were skipped; then the first item's
					// type supplies the generation.
					if (ownerSchemaGeneration == long.MinValue)
					{
						ownerSchemaGeneration = DynamicORM.GetCurrentGeneration(d.GetType());
					}

					// A logically deleted item is removed here and skips the freshness check.
					if (d is ILogicalDeleteEntity && (d as ILogicalDeleteEntity).Deleted)
					{
						hasRefChanged = true;
						cleanContainer.Remove(d);
						continue;
					}

					// EnsureFresh may return the same object, a replacement, or null; a
					// replacement is put at the same position and null drops the item.
					object dataObj = EnsureFresh(d, forceFreshCheck);
					if (dataObj == null || dataObj != (object)d)
					{
						hasRefChanged = true;
						int ind = cleanContainer.IndexOf(d);

						// The item came from a copy of the list, so a missing index means the list
						// was changed while the pass was running.
						if (ind == -1)
						{
							throw new LoggedException("Data of ORMManyToManyRelationship was changed by another thread");
						}

						cleanContainer.Remove(d);

						if(dataObj != null)
						{
							cleanContainer.Insert(ind, (T)dataObj);
						}
					}
				}
				// Recording the generation lets the next read skip the pass until that type's
				// generation moves on.
				this.freshAsOf = ownerSchemaGeneration;

				// A forced check applies only once unless reference updates are forced globally.
				if (!Design.ConfigurationStorage.DataGraph.ForceReferenceUpdates)
					this.forceFreshCheck = false;

				if (hasRefChanged)
				{
					lock (this.data)
					{
						this.data = cleanContainer;
					}
				}
				return this.data.ToArray();
			}
			// Clear goes through Data, so an unloaded relation is fetched first and then emptied;
			// a null or empty value leaves it empty.
			set
			{
				this.Clear();
				this.AddRange(value);
			}
		}

		/// <summary>
		/// Called while the owner is saved: records the ORM and owner key and marks the list
		/// loaded, so a later access does not reload and overwrite it. It checks the saved object's
		/// type, exact or derived depending on AllowMultipleTypes, then records the current
		/// checksum as the baseline.
		/// </summary>
		public override void OnSaving(IORM orm, IORMEntity owner, IORMEntity objectSaved)
		{
			this.orm = orm;
			this.ownerPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(owner, true);
			this.wasFetched = true;

			if (allowMultipleTypes)
			{
				if (!DataType.IsAssignableFrom(objectSaved.GetType()))
					throw new LoggedException("objectSave type " + objectSaved.GetType() + " is not derived from type " + DataType);
			}
			else if (DataType != objectSaved.GetType())
				throw new LoggedException("objectSave type " + objectSaved.GetType() + " is not equal to type " + DataType);
			
			base.OnSaving(orm, owner, objectSaved);
		}

		/// <summary>
		/// Copies the mapping configuration, cascade flags, rename hints and Lazy, but not items or
		/// load state. No allowed-types provider is passed on, so with multiple types the clone's
		/// AllowedTypesProvider creates its default.
		/// </summary>
		public override IORMBaseRelationship StructureClone()
		{
			var clone = new ORMManyToManyRelationship<T>(this.joinTableName, this.keyMapsTo, this.relatedKeyMapsTo, this.cascadingDeleteJoin, this.cascadingDeleteRelatedObject, this.allowMultipleTypes)
			{
				CascadingDelete = this.CascadingDelete,
				DeleteOrphans = this.DeleteOrphans,
				TableRenamedFrom = this.TableRenamedFrom,
				RelatedKeyMapsRenamedFrom = this.RelatedKeyMapsRenamedFrom,
				KeyMapsRenamedFrom = this.KeyMapsRenamedFrom,
				Lazy = this.Lazy
			};
			return clone;
		}

		/// <summary>
		/// Works from GetItems, so calculating it never starts a fetch.
		/// </summary>
		protected override byte[] CalculateCheckSum()
		{
			return CheckSumHelper.CalculateCheckSum(GetItems());
		}
	}
}
