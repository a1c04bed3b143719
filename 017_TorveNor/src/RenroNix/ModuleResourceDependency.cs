/*
 * Stored ORM entity recording a dependency link from one entity to another, each side held as id,
 * type name and name, plus an as-of time. Most static members pass their arguments to
 * DependencyUtility, and the four lookups carry AutoRegisterMethod attributes with display names
 * and step images. The static allTypes list holds the distinct type names across all dependency
 * records and module resources, and AfterSave and AfterDelete clear it so AllDependencyTypes
 * rebuilds it. Each instance caches its fetched source and target entities for five minutes, and
 * one notFound flag makes both browse checks fail once either side failed to load.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.ServiceModel;
using System.Runtime.Serialization;

namespace RenroNix
{
    [ORMEntity(CachePolicy=ORMCachePolicy.DoNotCache)]
    [DataContract]
    [AutoRegisterMethodsOnClass(false,
        new string[] { "Flow Management",
                        "Dependencies"
                        })]
    public class ModuleResourceDependency : BaseORMEntity
    {
        [ORMPrimaryKeyField]
        string id;
        [ORMField]
        string fromEntityId;
        [ORMField]
        string fromEntityType;
        [ORMField]
        string fromEntityName;
        [ORMField]
        string toEntityId;
        [ORMField]
        string toEntityType;
        [ORMField]
        string toEntityName;
        [ORMField]
        DateTime asOfDateTime;

        // Used only to fetch linked entities in CheckIfEntityIsValidForBrowsing, where a local
        // variable named orm shadows it, so it is reached through the class name.
        static DynamicORM orm = new DynamicORM();
        // Shared by all instances and built lazily by AllDependencyTypes; the ten-minute span is
        // given at construction.
        internal static TimeBoundVariable<string[]> allTypes = new TimeBoundVariable<string[]>(TimeSpan.FromMinutes(10));
        
        [DataMember]
        public string Id { get { return id; } set { id = value; } }
        [DataMember]
        public string FromEntityId { get { return fromEntityId; } set { fromEntityId = value; } }
        [DataMember]
        public string FromEntityType { get { return fromEntityType; } set { fromEntityType = value; } }
        [DataMember]
        public string FromEntityName { get { return fromEntityName; } set { fromEntityName = value; } }
        [DataMember]
        public string ToEntityId { get { return toEntityId; } set { toEntityId = value; } }
        [DataMember]
        public string ToEntityType { get { return toEntityType; } set { toEntityType = value; } }
        [DataMember]
        public string ToEntityName { get { return toEntityName; } set { toEntityName = value; } }
        [DataMember]
        public DateTime AsOfDateTime { get { return asOfDateTime; } set { asOfDateTime = value; } }

        // this cache variable is not serialized
        private TimeBoundVariable<TorveNor.Data.ORMapper.IORMEntity> toEntityCache = new TimeBoundVariable<IORMEntity>(TimeSpan.FromMinutes(5));
        private TimeBoundVariable<TorveNor.Data.ORMapper.IORMEntity> fromEntityCache = new TimeBoundVariable<IORMEntity>(TimeSpan.FromMinutes(5));
        // One flag for both sides: if the target fetch returns null, IsFromEntityValidForBrowsing
        // also returns false until the flag is cleared.
        private TimeBoundVariable<object> notFound = new TimeBoundVariable<object>(TimeSpan.FromMinutes(5));

        // A saved record may carry a type name the cached list lacks, so the list is dropped after
        // base processing.
        public override void AfterSave()
        {
            base.AfterSave();

            // set these to null to force them to be regenerated
            allTypes.Value = null;
        }

        public override void AfterDelete()
        {
            base.AfterDelete();

            // set these to null to force them to be regenerated
            allTypes.Value = null;
        }

        // Returns false at once while notFound is set, even when the failure came from the source
        // side.
        public bool IsToEntityValidForBrowsing()
        {
            if (notFound.Value != null)
                return false;

            return CheckIfEntityIsValidForBrowsing(ToEntityType, ToEntityId, toEntityCache);
        }

        public bool IsFromEntityValidForBrowsing()
        {
            if (notFound.Value != null)
                return false;

            return CheckIfEntityIsValidForBrowsing(FromEntityType, FromEntityId, fromEntityCache);
        }

        // Gives false when the type name does not resolve, or when an ORM entity cannot be
        // fetched, is logically deleted, or is a NativeDataType whose wrapped type is unresolved
        // or accepted by IsSimpleType. A resolved type that is not an ORM entity counts as
        // browsable with no fetch.
        private bool CheckIfEntityIsValidForBrowsing(string entityTypeName, string entityId, TimeBoundVariable<IORMEntity> cacheVariable)
        {
            // get the entity type
            Type entityType = TypeUtilities.FindTypeByFullName(entityTypeName, true);

            // if we can't find the type then it is not valid
            if (entityType == null)
                return false;

            if(typeof(IORMEntity).IsAssignableFrom(entityType))
            {
                // Reuses the cached entity while one is held, otherwise fetches by type and id.
                // The result is written back even when null, and notFound is set in that case, so
                // later checks stop before fetching again.
                IORMEntity orm = cacheVariable.Value ?? ModuleResourceDependency.orm.Fetch(entityType, entityId, false, false);
                cacheVariable.Value = orm;

                if (orm == null)
                {
                    notFound.Value = true;
                    return false;
                }
                else
                {
                    // it is a logically deleted
                    if (orm is TorveNor.ServiceLayer.ILogicalDeleteEntity && (orm as TorveNor.ServiceLayer.ILogicalDeleteEntity).Deleted)
                        return false;

                    // this will be a NativeDataType, check the built in type/nullable
                    if (orm is TorveNor.Design.DataStructure.NativeDataType)
                    {
                        var ndt = orm as TorveNor.Design.DataStructure.NativeDataType;

                        // The wrapped built-in type is looked up by the full name stored on the
                        // native data type.
                        var nativeType = TypeUtilities.FindTypeByFullName(ndt.DataTypeFullName, true);

                        if (nativeType == null)
                            return false;

                        if (nativeType.IsSimpleType())
                            return false;
                    }
                }
            }

            return true;
        }

        // These five members only forward to DependencyUtility with their arguments unchanged.
        public static void UpdateDependenciesForEntity(IExportable exportable)
        {
            DependencyUtility.UpdateDependenciesForEntity(exportable);
        }

        public static void SetDependenciesForEntity(IORMEntity entity, ExportDependency[] dependencies)
        {
            DependencyUtility.SetDependenciesForEntity(entity, dependencies);
        }

        public static void SetDependenciesForEntity(IORMEntity entity, IORMEntity[] dependencies)
        {
            DependencyUtility.SetDependenciesForEntity(entity, dependencies);
        }

        public static string GetDependienciesFromObjectDescription(string typeName, string id)
        {
            return DependencyUtility.GetDependenciesFromObjectDescription(typeName, id);
        }

        public static string GetDependienciesToObjectDescription(string typeName, string id)
        {
            return DependencyUtility.GetDependenciesToObjectDescription(typeName, id);
        }

        public static string[] AllDependencyTypes
        {
            get
            { 
                // A null value, as left by AfterSave or AfterDelete or before the first build,
                // triggers a rebuild from the entity caches.
                string[] results = allTypes.Value;
                if(results == null)
                {
                    // Joins every record's source type names, then its target type names, then the
                    // TypeName of each non-null module resource, keeping the first copy of each.
                    // Example: records A→B and B→C plus a resource of type D give A, B, B, C, D,
                    // which becomes A, B, C, D.
                    results = EntityCache<ModuleResourceDependency>.GetCache().AllEntities.Select(e => e.FromEntityType).Concat(
                        EntityCache<ModuleResourceDependency>.GetCache().AllEntities.Select(e => e.ToEntityType)).Concat(
                                EntityCache<ModuleResource>.GetCache().AllEntities.Where(m => m != null).Select(mr => mr.TypeName)).Distinct().ToArray();
                    allTypes.Value = results;
                }
                return results;
            }
        }

        // Array Contains with the default string comparer, so the name must match exactly, case
        // included.
        public static bool IsTypeInDependencyTree(string fullName)
        {
            return AllDependencyTypes.Contains(fullName);
        }

        // The [From] and [To] lookups pass the type name and id straight to DependencyUtility; the
        // declared variants return DeclaredModuleResourceDependency records instead.
        [ShapeImageAndColorProvider(null, "flow step images|get_dependendencies_to.svg")]
        [AutoRegisterMethod("Get Dependencies [From]", false)]
        public static ModuleResourceDependency[] GetDependenciesFromObject(string typeName, string id)
        {
            return DependencyUtility.GetDependenciesFromObject(typeName, id);
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_dependendencies_from.svg")]
        [AutoRegisterMethod("Get Dependencies [To]", false)]
        public static ModuleResourceDependency[] GetDependenciesToObject(string typeName, string id)
        {
            return DependencyUtility.GetDependenciesToObject(typeName, id);
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_declared_dependencies_from.svg")]
        [AutoRegisterMethod("Get Declared Dependencies [From]", false)]
        public static DeclaredModuleResourceDependency[] GetDeclaredDependenciesFromObject(string typeName, string id)
        {
            return DependencyUtility.GetDeclaredDependenciesFromObject(typeName, id);
        }

        [ShapeImageAndColorProvider(null, "flow step images|get_declared_dependencies_to.svg")]
        [AutoRegisterMethod("Get Declared Dependencies [To]", false)]
        public static DeclaredModuleResourceDependency[] GetDeclaredDependenciesToObject(string typeName, string id)
        {
            return DependencyUtility.GetDeclaredDependenciesToObject(typeName, id);
        }
    }
}
