/*
 * Loads and tracks child entities that store the owner's key in the column FieldName. PreFetch or
 * OnSaving records the owner key and ORM. Fetch then selects the rows of T, or of each allowed
 * type, whose FieldName equals that key, and fills the list. Items adds edit-copy conversion and a
 * freshness pass based on schema generations, replacing or removing stale and logically deleted
 * children.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.ORMapper
{
	public class ORMOneToManyRelationship<T> : AbstractORMContainerRelationship<T>, IORMOneToManyRelationship where T : IORMEntity
	{
		private bool doNotIndex = false;
		private IAllowedTypesProvider allowedTypesProvider;

		private string fieldName;
		private string fieldRenamedFrom = null;

		/// <summary>
		/// Both stay null until PreFetch or OnSaving runs; until then Fetch loads nothing.
		/// </summary>
		string ownerPK = null;
		IORM orm = null;

		private bool allowMultipleTypes = false;

		/// <summary>
		/// With multipleTypesAllowed true, the allowed types come from the lazily created subclass
		/// provider.
		/// </summary>
		public ORMOneToManyRelationship(string fieldName, bool multipleTypesAllowed)
		{
			if (fieldName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong(string.Format("Name of fieldName {0} is too long. Its length must be less then {1}", fieldName, DynamicORM.DatabaseDriver.MaxLengthIndetifier));

			this.fieldName = fieldName;
			allowMultipleTypes = multipleTypesAllowed;
		}

		/// <summary>
		/// Casting the new provider selects the provider constructor, which already enables
		/// multiple types.
		/// </summary>
		public ORMOneToManyRelationship(string fieldName, Type[] types) :
			this(fieldName, (IAllowedTypesProvider)new CustomAllowedTypesProvider(types))
		{
			allowMultipleTypes = true;
		}

		/// <summary>
		/// The column name is checked before the provider, so an over-long name is reported even
		/// when the provider is null.
		/// </summary>
		public ORMOneToManyRelationship(string fieldName, IAllowedTypesProvider allowedTypesProvider)
		{
			if (fieldName.Length > DynamicORM.DatabaseDriver.MaxLengthIndetifier)
				throw new IdentifierIsTooLong(string.Format("Name of fieldName {0} is too long. Its length must be less then {1}", fieldName, DynamicORM.DatabaseDriver.MaxLengthIndetifier));

			this.fieldName = fieldName;
			if (allowedTypesProvider == null)
			{
				throw new ArgumentNullException("allowedTypesProvider");
			}
			this.allowedTypesProvider = allowedTypesProvider;

			allowMultipleTypes = true;			
		}

		public string FieldName
		{
			get { return fieldName; }
		}

		public string FieldRenamedFrom
		{
			get => fieldRenamedFrom;
			set => fieldRenamedFrom = value;
		}

		public override void Fetch()
		{
			// Without an owner key or ORM the list is marked loaded and kept as it is, and its
			// current checksum becomes the baseline.
			if (this.ownerPK == null || this.orm == null)
			{
				this.wasFetched = true;
				base.Fetch();
				return;
			}

			Array fetchedData=null;

			if (!allowMultipleTypes)
			{
				// Starts from the ORM's select for T and adds the condition FieldName equals the
				// owner key, converted like a key field.
				SimpleSelectStatement ss = (SimpleSelectStatement)orm.GetSelectStatement(typeof(T), false, false);
				AndWhereSet andWhereSet = new AndWhereSet(new WhereCondition[] { new FieldWhereCondition(FieldName, QueryMatchType.Equals, ownerPK) { FieldConverter = TorveNor.Data.ORMapper.ORMHelper.GetKeyFieldConverter() } });
				ss.WhereSets.Add(andWhereSet);

				fetchedData = orm.Fetch(typeof(T), (ReturnSetSQLStatement)ss, false, true);
			}
			else
			{
				// Runs one query per allowed type and appends the results in the order the
				// provider returns the types.
				var allowedTypes = this.AllowedTypesProvider.GetAllowedTypes();
				// If the provider returns null, fetchedData stays null and the list is left
				// empty.
				if (allowedTypes != null)
				{
					ArrayList retObjects = new ArrayList();
					foreach (var type in allowedTypes)
					{
						SimpleSelectStatement ss = (SimpleSelectStatement)orm.GetSelectStatement(type, false, false);
						AndWhereSet andWhereSet = new AndWhereSet(new WhereCondition[] { new FieldWhereCondition(FieldName, QueryMatchType.Equals, ownerPK) { FieldConverter = TorveNor.Data.ORMapper.ORMHelper.GetKeyFieldConverter() } });
						ss.WhereSets.Add(andWhereSet);

						Array array = orm.Fetch(type, (ReturnSetSQLStatement)ss, false, true);
						if (array != null)
						{
							retObjects.AddRange(array);
						}
					}

					// The combined results are copied into an array of T, so every fetched object
					// must be assignable to T.
					fetchedData = (Array)retObjects.ToArray(typeof(T));
				}
			}

			List<T> newList = new List<T>();
			foreach (T dbObj in fetchedData ?? new T[0])
			{
				// call CalculateInitialCheckSum to make the objects compatible with the ORM. 
				dbObj.CalculateInitialCheckSum();
				// Children that are not edit copies are replaced by their edit copies when the
				// owner is one.
				if (dbObj != null && this.OwnerIsEditCopy && !dbObj.IsEditCopy())
				{
					newList.Add((T)dbObj.GetEditCopy());
				}
				else
				{
					newList.Add(dbObj);
				}
			}
			// base.Fetch records the checksum of the new list, so the relation starts clean.
			this.data = newList;
			this.wasFetched = true;
			base.Fetch();
		}


		/// <summary>
		/// Records what Fetch needs and discards the list and checksum, so the next access reloads
		/// for this owner.
		/// </summary>
		public override void PreFetch(IORM orm, IORMEntity owner, DataRow dataValueOfOwner)
		{
			this.orm = orm;
			this.ownerPK = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(owner, true);
			this.wasFetched = false;
			data = new List<T>();
			checkSum = null;
		}

		public IORMEntity[] GetItems()
		{
			return data.ToArray() as IORMEntity[];
		}

		/// <summary>
		/// Returns a snapshot after loading, edit-copy conversion and a freshness pass. The pass is
		/// skipped for edit-copy owners and when freshAsOf matches the types' current schema
		/// generation. Otherwise logically deleted items are dropped, stale ones are replaced
		/// through EnsureFresh, and a changed list is written back to data.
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

				// The work is done on a copy; data is replaced only when something changed.
				var cleanContainer = new List<T>(data.ToArray());
				if(cleanContainer.Count == 0)
				{
					return cleanContainer.ToArray();
				}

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

				if (this.OwnerIsEditCopy)
				{
					return cleanContainer.ToArray();
				}

				// A local forced check or global reference updates always run the pass.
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
						// With several runtime types, the pass is skipped only if no type's
						// generation is above freshAsOf. With freshAsOf 3 and types at 3 and 4,
						// the pass runs and freshAsOf becomes 4.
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
							if (everythingUpToDate)
							{
								return cleanContainer.ToArray();
							}
						}
					}
				}

				foreach (T d in cleanContainer.ToArray())
				{
					// Still unset only when the early checks were skipped; the first item's type
					// then supplies the generation.
					if (ownerSchemaGeneration == long.MinValue)
					{
						ownerSchemaGeneration = DynamicORM.GetCurrentGeneration(d.GetType());
					}

					// A logically deleted item is removed and not checked for freshness.
					if (d is ILogicalDeleteEntity && (d as ILogicalDeleteEntity).Deleted)
					{
						cleanContainer.Remove(d);
						hasRefChanged = true;
						continue;
					}

					// A returned null removes the child; a different object takes its place at the
					// same index.
					object dataObj = EnsureFresh(d, forceFreshCheck);
					if (dataObj == null || dataObj != (object)d)
					{
						hasRefChanged = true;
						int ind = cleanContainer.IndexOf(d);

						if (ind == -1)
						{
							throw new LoggedException("Data of ORMOneToManyRelationship was changed by another thread");
						}

						cleanContainer.Remove(d);

						if (dataObj != null)
						{
							cleanContainer.Insert(ind, (T)dataObj);
						}						
					}
				}
				// Later reads compare against this generation to decide whether to skip the pass.
				this.freshAsOf = ownerSchemaGeneration;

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
			// Clear reads Data, so an unloaded relation is fetched before being emptied.
			set
			{
				this.Clear();
				this.AddRange(value);
			}
		}

		/// <summary>
		/// Saving the owner marks the list as loaded so it is not reloaded over the saved contents.
		/// The saved object must be of the exact type, or a subtype when multiple types are
		/// allowed. The base call then makes the current checksum the baseline.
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
		/// The clone shares this instance's allowed-types provider and copies the cascade and
		/// orphan settings, but not the items, owner or field rename hint.
		/// </summary>
		public override IORMBaseRelationship StructureClone()
		{
			var clone = new ORMOneToManyRelationship<T>(this.fieldName, this.allowMultipleTypes)
			{
				allowedTypesProvider = this.allowedTypesProvider,
				CascadingDelete = this.CascadingDelete,
				DeleteOrphans = this.DeleteOrphans
			};
			return clone;
		}

		public override bool AllowMultipleTypes
		{
			get => allowMultipleTypes;
			set => allowMultipleTypes = value;
		}

		/// <summary>
		/// When multiple types are allowed and no provider was given, a provider covering typeof(T)
		/// and its subclasses is created once and kept.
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

		/// <summary>
		/// GetItems reads the raw list, so computing the checksum does not load anything.
		/// </summary>
		protected override byte[] CalculateCheckSum()
		{
			return CheckSumHelper.CalculateCheckSum(GetItems());
		}
	}
}
