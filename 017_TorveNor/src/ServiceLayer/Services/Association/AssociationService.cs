/*
 * Keeps association types, which are links between entity types, in a lazily built in-memory
 * dictionary backed by the ORM, and stores, finds and deletes associations between entities and
 * between folders and entities. Type operations read and write the shared static dictionary under
 * LockTypes, always writing to the database before the cache. Entity associations go to the ORM,
 * except per-entity lookups, which pass through a 120-second cache and, for small tables, an
 * entity cache. Deletions also remove inverse records, and folder links to folders can be stored
 * with an inverse record that points back to them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.ServiceLayer.Actions;

using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor;
using System.Data;
using TorveNor.Data;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Association
{
	/// <summary>
	/// The type cache and the cacheAssociations flag are static, so every instance of this class
	/// shares them and sees changes made through any other instance.
	/// </summary>
	[AutoRegisterService("AssociationService", typeof (IAssociationService))]
	[RegisterUser]
	[RecordReplay]
	[HoldEvents]
	public class AssociationService : AuthenticatedService, IAssociationService
	{
		private readonly Log log = new Log("Service Layer");
		/// <summary>
		/// Keyed by MakeUniqueKeyForType; null means not yet loaded or reset, and the next read of
		/// TypesDictionary reloads every type from the ORM.
		/// </summary>
		private static Dictionary<string, AssociationType> typesDict;
		public static IAssociationService Instance
		{
			get
			{
				// Delegates to ServicesHolder, passing a factory it can use when it needs a new
				// instance.
				return ServicesHolder.GetService(() => new AssociationService());
			}
		}

		public AssociationService()
		{
		}

		/// <summary>
		///		Lock object for syncing access to TypesDictionary property
		/// </summary>
		private static readonly object LockTypes = new object();

		/// <summary>
		///     Reset the types dictionary to null, thereby forcing it to rebuilt the next time it's needed
		/// </summary>
		internal static void ResetTypesDictionary()
		{
			// Replacing the field rather than clearing it means code already holding the old
			// dictionary keeps its contents, while later reads build a fresh one.
			typesDict = null;
		}

		internal static Dictionary<string, AssociationType> TypesDictionary
		{
			get
			{
				// The null test runs outside the lock, so the lock only serializes the build
				// itself.
				if (typesDict == null)
				{
					lock (LockTypes)
					{
						// ToDictionary throws ArgumentException if two stored types produce the
						// same key, so the database must not hold two types with the same from/to
						// configuration.
						typesDict =  new ORM<AssociationType>().Fetch(false,false).Select(type=>type).ToDictionary(type=> MakeUniqueKeyForType(type)); 
					}
				}
				return typesDict;
			}
		}
		internal static Boolean Exists(string fromTypeName, string fromExtensionTypeName, string toTypeName, string toExtensionTypeName)
		{
			lock (LockTypes)
			{
				// The lock is a Monitor lock and is reentrant, so the getter's own lock inside
				// TypesDictionary does not block here.
				return TypesDictionary.ContainsKey(MakeUniqueKeyForType(fromTypeName, fromExtensionTypeName, toTypeName, toExtensionTypeName));
			}
		}

		private static Boolean IsCached(AssociationType type)
		{
			lock (LockTypes)
			{
				return TypesDictionary.ContainsKey(MakeUniqueKeyForType(type));
			}
		}
		private static void StoreInCache(AssociationType type)
		{
			lock (LockTypes)
			{
				// The indexer adds or replaces, so storing an updated type overwrites the earlier
				// object under the same key.
				TypesDictionary[MakeUniqueKeyForType(type)] = type;
			}
		}
		private static void DeleteFromCache(AssociationType type)
		{
			lock (LockTypes)
			{
				// Removing a key that is not present just returns false and does not throw.
				TypesDictionary.Remove(MakeUniqueKeyForType(type));
			}
		}

		private static string MakeUniqueKeyForType(AssociationType type)
		{
			// Both type names are required because they start each key segment; the extension
			// names are optional.
			if (String.IsNullOrEmpty(type.FromTypeName))
				throw new ArgumentException("FromTypeName is not specified for type");
			if (String.IsNullOrEmpty(type.ToTypeName))
				throw new ArgumentException("ToTypeName is not specified for type");
			return MakeUniqueKeyForType(type.FromTypeName, type.FromExtensionTypeName, type.ToTypeName, type.ToExtensionTypeName);
		}

		/// <summary>
		/// Key layout is from|fromExt|to|toExt; an empty extension keeps its slot as an empty
		/// field. For example "Order", "", "Customer", "Vip" gives "Order||Customer|Vip", and
		/// "Order", "Ext", "Customer", "" gives "Order|Ext|Customer|", so these two
		/// configurations get separate cache slots.
		/// </summary>
		private static string MakeUniqueKeyForType(string fromTypeName, string fromExtensionTypeName, string toTypeName, string toExtensionTypeName)
		{
			// Null and empty extensions are treated alike, so "Order", null, "Customer", null and
			// "Order", "", "Customer", "" both give "Order||Customer|".
			string result = fromTypeName;
			if (!String.IsNullOrEmpty(fromExtensionTypeName))
				result += String.Format("|{0}", fromExtensionTypeName);
			else
				result += "|";
			result += String.Format("|{0}", toTypeName);
			if (!String.IsNullOrEmpty(toExtensionTypeName))
				result += String.Format("|{0}", toExtensionTypeName);
			else
				result += "|";
			return result;
		}
		
		/// <summary>
		///     Initializes the service.
		///     This method is called when the service is first loaded.
		/// </summary>
		public void Initialize()
		{
			log.Debug("Initializing Association Service");
			
			// The current user context is used as the admin context for the folder checks and
			// creation below.
			AbstractUserContext adminContext = UserContextHolder.GetCurrent();
			
			// Registers AssociationActionsFactory for AbstractFolderEntity with the shared
			// factories holder.
			EntityActionFactoriesHolder.GetInstance().RegisterObjectForType(typeof(AbstractFolderEntity), new AssociationActionsFactory());
			
			//this system folder is where the association types will be kept
			if (!FolderService.Instance.Exists(adminContext, "ASSOCIATION TYPE FOLDER"))
			{
				log.Debug(String.Format("Creating System Folder '{0}'", "Association Types"));
				// Creates "ASSOCIATION TYPE FOLDER" under "COMMON DATA ELEMENTS FOLDER" only when
				// it is missing, so running Initialize again does not create a second folder.
				FolderService.Instance.CreateSubFolder(adminContext, "ASSOCIATION TYPE FOLDER",
					"Association Types", typeof(AssociationTypesFolder).FullName, "COMMON DATA ELEMENTS FOLDER");
			}
		}

		public void AddAssociationType(AbstractUserContext userContext, AssociationType type)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			log.Debug("Adding new association type and inverse association type( if any exists)");

			// Duplicates are found by the from/to type and extension key, not by ID, so two types
			// with different IDs but the same configuration conflict.
			if (IsCached(type))
				throw new LoggedException("Association type with the same configuration already exists.");

			ORM<AssociationType> storage = new ORM<AssociationType>();
			// The type is written to the database before the cache; if Store throws, the cache is
			// left unchanged.
			storage.Store(type);

			StoreInCache(type);
		}
		/// <summary>
		///		Makes sure that <c>type</c> is added to the list of available
		///		association types
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="type">An association type</param>
		/// <exception cref="ArgumentNullException">
		///		<c>type</c> is <c>null</c>
		///	</exception>
		public void EnsureAssociationType(AbstractUserContext userContext, AssociationType type)
		{
			if (type == null)
				throw new ArgumentNullException("type");
			if (string.IsNullOrEmpty(type.AssociationTypeID))
				throw new ArgumentException("Association type ID is not specified");

			log.Debug("Making sure that the association type '{0}' exist", type.AssociationTypeID);

			// When a type with the same configuration is cached, a matching ID means nothing is
			// done; a different ID means the old type is removed from the database and cache and
			// the new one is added.
			if (IsCached(type))
			{
				AssociationType cachedType = TypesDictionary[MakeUniqueKeyForType(type)];
				if (cachedType.AssociationTypeID == type.AssociationTypeID)
					return;

				// delete stored association if its ID does not match
				log.Debug("Deleting existing association type '{0}' with a wrong ID", cachedType.RoleName);
				ORM<AssociationType> storage = new ORM<AssociationType>();
				storage.Delete(cachedType);

				// After this removal IsCached is false for the key, so the AddAssociationType call
				// below does not throw its duplicate error.
				DeleteFromCache(cachedType);
			}

			//adding association type to db
			log.Debug("Making a new association type with ID: {0}", type.AssociationTypeID);
			// Goes through Instance rather than this, which reaches the same static cache.
			Instance.AddAssociationType(userContext,type);
		}

		public void EnsureTypesAreRelated(AbstractUserContext userContext, AssociationType firstType, AssociationType secondType)
		{
			if (firstType == null)
				throw new ArgumentNullException("firstType");
			if (secondType == null)
				throw new ArgumentNullException("secondType");

			log.Debug("Making association types '{0}' and '{1}' to be bidirectional", firstType.RoleName, secondType.RoleName);
			// Both types must already be cached under their configuration keys before they can be
			// paired.
			if (!IsCached(firstType))
				throw new LoggedException(string.Format("The association type '{0}' is not found", firstType.RoleName));
			if (!IsCached(secondType))
				throw new LoggedException(string.Format("The association type '{0}' is not found", secondType.RoleName));

			ORM<AssociationType> storage = new ORM<AssociationType>();

			// With no related type yet, the left side is null and differs from the other type's
			// ID, so the link is set; when it already points at the right ID nothing is stored, so
			// repeat calls write nothing.
			if (firstType.RelatedAssociationType?.associationTypeID != secondType?.associationTypeID)
			{
				firstType.RelatedAssociationType = secondType;
				storage.Store(firstType);
				// The cache entry is replaced with the passed object, which may be a different
				// instance from the one that was cached.
				StoreInCache(firstType);
			}

			if (secondType.RelatedAssociationType?.associationTypeID != firstType?.associationTypeID)
			{
				secondType.RelatedAssociationType = firstType;
				storage.Store(secondType);
				StoreInCache(secondType);
			}

		}

		/// <summary>
		///		Gets the association type by its Id
		/// </summary>
		/// <returns>First association type with such Id</returns>
		public AssociationType GetAssociationTypeById(AbstractUserContext userContext, string typeId)
		{
			log.Debug("Getting the association type by id");

			if (String.IsNullOrEmpty(typeId))
				throw new ArgumentNullException("typeId");
			
			lock (LockTypes)
			{
				// Linear scan over the cached values; returns null when no type has this ID, and
				// the first match found if several do.
				return TypesDictionary.Values.FirstOrDefault(associationType => associationType.AssociationTypeID == typeId);
			}
		}

		public AssociationType[] GetAllAssociationTypes(AbstractUserContext userContext)
		{
			log.Debug("Getting all association types");

			lock (LockTypes)
			{
				// Copies the values while holding the lock, so callers get an array that later
				// cache changes do not alter.
				return TypesDictionary.Values.ToArray();
			}
		}

		/// <summary>
		///		Gets the association type that fits the parameters supplied
		/// </summary>
		/// <param name="userContext">The users context</param>
		/// <param name="fromTypeName">Name of the type from</param>
		/// <param name="fromExtensionTypeName">Name of the type extension from</param>
		/// <param name="toTypeName">Name of the type to</param>
		/// <param name="toExtensionTypeName">Name of the type extension to</param>
		/// <returns>Any association type that matches the parameters</returns>
		/// <exception cref="ArgumentNullException">
		///		<c>fromTypeName</c> or <c>toTypeName</c> are <c>null</c>
		///	</exception>
		public AssociationType GetAssociationType(AbstractUserContext userContext, string fromTypeName, string fromExtensionTypeName, string toTypeName, string toExtensionTypeName)
		{
			if (String.IsNullOrEmpty(fromTypeName))
				throw new ArgumentNullException("fromTypeName");
			if (String.IsNullOrEmpty(toTypeName))
				throw new ArgumentNullException("toTypeName");

			log.Debug("Get association type");

			lock (LockTypes)
			{
				foreach (AssociationType type in TypesDictionary.Values)
				{
					// Matching uses the FromTypes and ToTypes collections, not the dictionary key,
					// and compares extensions with ==, so here a null extension does not match an
					// empty one.
					if (!type.FromTypes.Any(fromType => fromType.EntityTypeName == fromTypeName && fromType.ExtensionTypeName == fromExtensionTypeName))
						continue;

					if (type.ToTypes.Any(toType => toType.EntityTypeName == toTypeName && toType.ExtensionTypeName == toExtensionTypeName))
					{
						// Returns the first type, in dictionary order, whose from side and to side
						// both match; null if none does.
						return type;
					}
				}
			}
			return null;
		}
		public AssociationType[] GetAssociationTypesFrom(AbstractUserContext userContext, string fromTypeName, string fromExtensionTypeName)
		{
			log.Debug("Get the related from association types");
			
			List<AssociationType> resultList = new List<AssociationType>();

			lock (LockTypes)
			{
				foreach (AssociationType type in TypesDictionary.Values)
				{
					// Only the from side is checked; an entity type with no outgoing types yields
					// an empty array.
					if (!type.FromTypes.Any(fromType => fromType.EntityTypeName == fromTypeName && fromType.ExtensionTypeName == fromExtensionTypeName))
						continue;

					resultList.Add(type);
				} 
			}

			return resultList.ToArray();
		}

		#region Association

		public void AddAssociation(AbstractUserContext userContext, Association association)
		{
			if (association == null)
				throw new ArgumentNullException("association");
			if (association.TypeofAssociation == null)
				throw new ArgumentException("Type of association is not defined");

			log.Debug("Adding an association");

			// Self-links are rejected by comparing the two entity IDs.
			if (association.AssociationFromID == association.AssociationToID)
				throw new LoggedException(String.Format("Entity can not be associated to itself"));

			// Duplicates are judged per from ID, to ID and type ID, so the same two entities may
			// be linked once per type.
			if (GetAssociation(userContext, association.AssociationFromID, association.AssociationToID, association.TypeofAssociation.AssociationTypeID) != null)
				throw new LoggedException
					(String.Format("Entity already associated with '{0}'",
									association.RelationshipTo));

			//Save the association
			ORM<Association> storage = new ORM<Association>();
			storage.Store(association);
		}

		/// <summary>
		/// Gets the association by an association id
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="associationId">Association id</param>
		/// <returns>Association with the matching id</returns>
		public Association GetAssociationById(AbstractUserContext userContext, string associationId)
		{
			if (String.IsNullOrEmpty(associationId))
				throw new ArgumentNullException("associationId");

			log.Debug("Fetching the association by id");

			ORM<Association> storage = new ORM<Association>();
			// The Exists check makes a missing ID return null instead of relying on Fetch's
			// behaviour for unknown IDs.
			if (!storage.Exists(associationId))
				return null;
			return storage.Fetch(associationId);
		}
		/// <summary>
		/// Gets the association by an entity id and a reference id
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="fromEntityId">Entity's id</param>
		/// <param name="toEntityId">Entity's reference's id</param>
		/// <param name="typeId">type Id</param>
		/// <returns>Associations with the matching id</returns>
		public Association GetAssociation(AbstractUserContext userContext, string fromEntityId, string toEntityId, string typeId)
		{
			log.Debug("Fetching the association by from entity Id and to entity Id");
			

			if (String.IsNullOrEmpty(fromEntityId))
				throw new ArgumentNullException("fromEntityId");
			if (String.IsNullOrEmpty(toEntityId))
				throw new ArgumentNullException("toEntityId");
			if (string.IsNullOrEmpty(typeId))
				throw new ArgumentNullException("typeId");

			ORM<Association> storage = new ORM<Association>();
			// All three conditions must match; each value goes through a KeyFieldConverter before
			// comparison.
			WhereCondition[] whereConditions =
				new WhereCondition[]
					{
						new FieldWhereCondition("association_from_id", QueryMatchType.Equals, fromEntityId) {FieldConverter = new KeyFieldConverter()},
						new FieldWhereCondition("association_to_id", QueryMatchType.Equals, toEntityId) {FieldConverter = new KeyFieldConverter()},
						new FieldWhereCondition("association_type_id", QueryMatchType.Equals, typeId) {FieldConverter = new KeyFieldConverter()}
					};

			Association[] Assocarray = storage.Fetch(whereConditions);

			if (Assocarray == null || Assocarray.Length == 0)
				return null;

			// If several rows match, only the first one returned by the query is used.
			return Assocarray[0];
		}
		/// <summary>
		/// Per-entity result cache keyed by from-entity ID, built with two 120-second time spans.
		/// </summary>
		internal static TimeBoundCache<string, Association[]> associationsForEntity = new TimeBoundCache<string, Association[]>(TimeSpan.FromSeconds(120), TimeSpan.FromSeconds(120), "associationsForEntity");

		/// <summary>
		/// Gets the associations by an entity id
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="fromEntityId">Entity's id</param>
		/// <returns>Associations with the matching id</returns>
		public Association[] GetAssociationsFromEntity(AbstractUserContext userContext, string fromEntityId)
		{
			// A cached empty array is not null, so an entity known to have no associations is also
			// served from the cache.
			Association[] result = AssociationService.associationsForEntity[fromEntityId];
			if (result != null)
				return result;
			// Decided once: with 999 associations stored the entity cache is used, with 1000 or
			// more the database is queried; nothing in this class sets the flag back to null.
			if (cacheAssociations == null)
				cacheAssociations = new ORM<Association>().GetTotalCount(typeof(Association)) < 1000;
			if (cacheAssociations.Value)
			{
				// Filters every cached association in memory by from ID.
				result = EntityCache<Association>.GetCache().FindAll(ass => ass.AssociationFromID == fromEntityId);
			}
			else
			{
				log.Debug("Fetching associations by entity Id");

				if (string.IsNullOrEmpty(fromEntityId))
					throw new ArgumentNullException("fromEntityId");

				ORM<Association> storage = new ORM<Association>();
				WhereCondition[] whereConditions =
					new WhereCondition[]
						{
							new FieldWhereCondition("association_from_id", QueryMatchType.Equals, fromEntityId) {FieldConverter = new KeyFieldConverter()}
						};

				 result = storage.Fetch(whereConditions);
			}
			// AddAssociation and the delete methods here do not touch this cache, so within its
			// time window repeated calls return the stored array.
			associationsForEntity[fromEntityId] = result;
			return result;
		}
		
		/// <summary>
		/// Null means not yet decided; GetAssociationsFromEntity fills it on first use.
		/// </summary>
		internal static bool? cacheAssociations = null;

		public Association[] GetAssociationsFromEntityAndTypeName(AbstractUserContext userContext, string fromEntityId, string typeName)
		{
			// we check first whether any association type starts from this type, because it's more efficient
			if (EntityCache<AssociationType>.GetCache().FindAll(att => att.FromTypeName == typeName).Length == 0)
			{
				// If no association type starts from typeName, no lookup is done; otherwise all
				// associations from the entity are returned, of any type.
				return new Association[0];
			}
			return GetAssociationsFromEntity(userContext, fromEntityId);
		}

		/// <summary>
		///		Deletes an association with an association id
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="associationId">Association id</param>
		public void DeleteAssociationById(AbstractUserContext userContext, string associationId)
		{
			log.Debug("Delete the association by id");

			if (String.IsNullOrEmpty(associationId))
				throw new ArgumentNullException("associationId");

			ORM<Association> storage = new ORM<Association>();

			// Loaded through GetAssociationById, so a missing ID surfaces as
			// EntityNotFoundException rather than a null.
			Association association = GetAssociationById(userContext, associationId);
			if (association == null)
				throw new EntityNotFoundException(string.Format("Association {0} does not exist", associationId));

			AssociationType type = association.TypeofAssociation;

			// Inverse rows have from and to swapped and carry the related type's ID; every
			// matching row is deleted, not just the first.
			if (type != null && type.RelatedAssociationType != null)
			{
				// finding inverse associations
				Association[] inverseAssociations = storage.Fetch(new WhereCondition[] 
				{
					new FieldWhereCondition("association_to_id", QueryMatchType.Equals, association.AssociationFromID) {FieldConverter = new KeyFieldConverter()},
					new FieldWhereCondition("association_from_id", QueryMatchType.Equals, association.AssociationToID) {FieldConverter = new KeyFieldConverter()},
					new FieldWhereCondition("association_type_id", QueryMatchType.Equals, type.RelatedAssociationType.AssociationTypeID) {FieldConverter = new KeyFieldConverter()}
				});

				//And delete them
				foreach (Association inverseAssociation in inverseAssociations)
				{
					storage.Delete(inverseAssociation);
				}
			}
			// The original association is deleted after its inverses.
			storage.Delete(association);
		}

		/// <summary>
		///		Deletes an association with an entity id and a reference id
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="fromEntityId">Source entity's id</param>
		/// <param name="toEntityId">Target entity's id</param>
		/// <param name="typeId">Association's type id</param>
		public void DeleteAssociation(AbstractUserContext userContext, string fromEntityId, string toEntityId, string typeId)
		{
			log.Debug("Delete the association by fromEntityId, toEntityId and typeId");
			if (String.IsNullOrEmpty(fromEntityId))
				throw new ArgumentNullException("fromEntityId");
			if (String.IsNullOrEmpty(toEntityId))
				throw new ArgumentNullException("toEntityId");
			if (String.IsNullOrEmpty(typeId))
				throw new ArgumentNullException("typeId");
			ORM<Association> storage = new ORM<Association>();

			Association association = GetAssociation(userContext, fromEntityId, toEntityId, typeId);
			if (association == null)
				throw new LoggedException(String.Format("Association from '{0}' to '{1}' of type '{2}' does not exist", fromEntityId, toEntityId, typeId));

			if (association.TypeofAssociation.RelatedAssociationType != null)
			{
				// GetAssociation returns only the first match, so at most one inverse row is
				// deleted here.
				Association inverseAssociation = 
					GetAssociation(userContext, association.AssociationToID, association.AssociationFromID, association.TypeofAssociation.RelatedAssociationType.AssociationTypeID);
				if (inverseAssociation != null)
					storage.Delete(inverseAssociation);
			}
			// Deletes by ID, whereas the inverse above is deleted by object.
			storage.Delete(association.AssociationID);
		}

		#endregion

		#region folder link association
		public void DeleteFolderLinkAssociation(AbstractUserContext userContext, string folderEntityAssociationId)
		{
			if (String.IsNullOrEmpty(folderEntityAssociationId))
				throw new ArgumentException("folderEntityAssociationId cannot be null nor empty", "folderEntityAssociationId");

			ORM<FolderEntityAssociation> folderEntityAssociationStorage = new ORM<FolderEntityAssociation>();
			
			// Unknown IDs are reported with a LoggedException.
			FolderEntityAssociation association = folderEntityAssociationStorage.Fetch(folderEntityAssociationId);
			if(association == null)
				throw new LoggedException(String.Format("FolderEntityAssociation '{0}' does not exist", folderEntityAssociationId));

			if (!string.IsNullOrEmpty(association.InverseFolderEntityAssociationId))
			{
				log.Debug("removing inverse folder entity association '{0}'", association.InverseFolderEntityAssociationId);

				// A missing inverse is only logged as a warning, and the primary record is still
				// deleted.
				if (!folderEntityAssociationStorage.Exists(association.InverseFolderEntityAssociationId))
				{
					log.Warn(String.Format("inverse folder entity association '{0}' does not exist", association.InverseFolderEntityAssociationId));
				}
				else
				{
					folderEntityAssociationStorage.Delete(association.InverseFolderEntityAssociationId);
				}
			}
			folderEntityAssociationStorage.Delete(folderEntityAssociationId);
		}
		
		public void AddEntityAssociation(AbstractUserContext userContext, string roleName, string inverseRoleName, string fromEntityId,
		                                         string toEntityId)
		{
			// Passes null entity names for both the forward and inverse associations.
			AddEntityAssociationWithName(userContext, roleName, inverseRoleName, fromEntityId, toEntityId, null, null);
		}

		public void AddEntityAssociationWithName(AbstractUserContext userContext, string roleName, string inverseRoleName, string fromEntityId,
		                                         string toEntityId, string entityName, string inverseEntityName)
		{
			if (String.IsNullOrEmpty(roleName))
				throw new ArgumentException("roleName cannot be null nor empty", "roleName");

			if (String.IsNullOrEmpty(fromEntityId))
				throw new ArgumentException("fromEntityId cannot be null nor empty", "fromEntityId");

			if (String.IsNullOrEmpty(toEntityId))
				throw new ArgumentException("toEntityId cannot be null nor empty", "toEntityId");


			Association association = new Association();
			association.EntityName = entityName;

			// The type is found by role name; an unknown name gives null, and AddAssociation then
			// throws ArgumentException.
			association.TypeofAssociation = GetAssociationTypeByName(userContext, roleName);
			
			// Set the association properties
			association.AssociationFromID = fromEntityId;
			association.AssociationToID = toEntityId;
			
			AddAssociation(userContext, association);

			// The inverse is added only for a non-blank inverse role, and only after the forward
			// association is stored; if the inverse add throws, the forward one stays stored.
			if (!String.IsNullOrWhiteSpace(inverseRoleName))
			{
				association = new Association();

				association.TypeofAssociation = GetAssociationTypeByName(userContext, inverseRoleName);
				// Set the association properties
				association.AssociationFromID = toEntityId;
				association.AssociationToID = fromEntityId;
				association.EntityName = inverseEntityName;

				AddAssociation(userContext, association);
			}
		}
		
		
		
		public AssociationType GetAssociationTypeByName(AbstractUserContext userContext, string roleName)
		{
			log.Debug("Getting the association type by id");

			if (String.IsNullOrEmpty(roleName))
				throw new ArgumentNullException("roleName");

			lock (LockTypes)
			{
				// First cached type with this role name, or null if none has it.
				return TypesDictionary.Values.FirstOrDefault(associationType => associationType.RoleName == roleName);
			}
		}
			
		/// <summary>
		/// Used to add an association from a dataDescription folder with a roleName to a commondataelement that is not in a folder
		/// Will throw an exception if there is already an association of the same type
		/// </summary>
		/// <param name="userContext"></param>
		/// <param name="roleName"></param>
		/// <param name="inverseRoleName"></param>
		/// <param name="fromFolderId"></param>
		/// <param name="toEntityId"></param>
		public void AddFolderLinkAssociation(AbstractUserContext userContext, string roleName, string inverseRoleName, string fromFolderId, string toEntityId)
		{
			if (String.IsNullOrEmpty(roleName))
				throw new ArgumentException("roleName cannot be null nor empty", "roleName");

			if (String.IsNullOrEmpty(fromFolderId))
				throw new ArgumentException("fromFolderId cannot be null nor empty", "fromFolderId");

			if (String.IsNullOrEmpty(toEntityId))
				throw new ArgumentException("toEntityId cannot be null nor empty", "toEntityId");

			ORM<FolderEntityAssociation> folderEntityAssociationStorage = new ORM<FolderEntityAssociation>();
			DynamicORM tmpStore = new DynamicORM();

			// The source folder must exist and have extension data, otherwise the link is refused.
			Folder.Folder sourceFolder = FolderService.Instance.GetByID(userContext, fromFolderId);
			if (sourceFolder == null)
				throw new FolderNotFoundException(string.Format("folder '{0}' was not found", fromFolderId))
				{
					FolderID = fromFolderId
				};

			if(sourceFolder.ExtensionData == null)
			{
				throw new LoggedException(string.Format("the folder '{0}' has no extension data", fromFolderId));
			
			}
				
			// The target entity is loaded as an EntityHeaderData record through DynamicORM; its
			// type name and entity name are copied into the link.
			EntityHeaderData targetEntity = (EntityHeaderData)tmpStore.Fetch(typeof(EntityHeaderData), toEntityId);
			if (targetEntity == null)
				throw new LoggedException(string.Format("entity '{0}' was not found", toEntityId));

			string tableName = ORMEntityAttribute.Of(typeof (FolderEntityAssociation)).GetTableName(typeof (FolderEntityAssociation));
			// Counts existing links with the same role, folder and entity, together with the
			// condition from LogicalDeleteHelper.GetDeletedWhere(null); any count above zero is
			// rejected.
			long count = folderEntityAssociationStorage.RunQueryForCount(
				new SimpleSelectStatement(tableName, new AbstractWhereSet[]
					{
						new AndWhereSet(new WhereCondition[]
							{
								new FieldWhereCondition("role_name", QueryMatchType.Equals, roleName),
								new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, fromFolderId){FieldConverter = new KeyFieldConverter()},
								new FieldWhereCondition("entity_id", QueryMatchType.Equals, toEntityId){FieldConverter = new KeyFieldConverter()},
								LogicalDeleteHelper.GetDeletedWhere(null)
							})
					}));

			if (count > 0)
			{
				throw new BusinessRuleException(String.Format("{0} Association with entity '{1}' already exist", roleName, toEntityId));
			}

			// initial data to store
			FolderEntityAssociation association = new FolderEntityAssociation();
			// IDs are new GUIDs, so the primary and inverse records can reference each other
			// before either is stored.
			association.Id = Guid.NewGuid().ToString();
			association.RoleName = roleName;
			association.EntityFolderID = fromFolderId;
			association.EntityId= toEntityId;
			association.EntityType = targetEntity.TypeName;
			association.EntityName = targetEntity.EntityName;

			// here we've got extra data to store
			if (targetEntity.TypeName == typeof(Folder.Folder).FullName && !String.IsNullOrEmpty(inverseRoleName))
			{
				FolderEntityAssociation inverseAssociation = new FolderEntityAssociation();

				inverseAssociation.Id = Guid.NewGuid().ToString();
				inverseAssociation.RoleName = inverseRoleName;
				inverseAssociation.EntityFolderID = toEntityId;
				inverseAssociation.EntityId = fromFolderId;
				inverseAssociation.EntityType = typeof(Folder.Folder).FullName;
				inverseAssociation.EntityName = sourceFolder.EntityName;
				// Each record stores the other's ID; DeleteFolderLinkAssociation follows this ID
				// to remove the partner.
				inverseAssociation.InverseFolderEntityAssociationId = association.Id;

				association.InverseFolderEntityAssociationId = inverseAssociation.Id;

				// first we save it here to make sure everything is ok
				log.Debug("storing primary entity association type '{0}'", association.Id);
				// The primary record is stored before the inverse, and both go through DynamicORM;
				// the typed storage above is used only for the count.
				tmpStore.Store(association);

				// and now we store second one
				log.Debug("storing inverse entity association type '{0}'", inverseAssociation.Id);
				tmpStore.Store(inverseAssociation);
			}
			else
			{
				log.Debug("storing entity association type '{0}'", association.Id);
				tmpStore.Store(association);
			}
		}
		#endregion
	}
}
