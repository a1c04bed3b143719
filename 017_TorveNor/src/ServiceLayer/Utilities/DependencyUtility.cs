/*
 * Keeps ModuleResourceDependency records, each an edge from one entity to another, in step with
 * what entities currently report as their exports. Existing edges are read from EntityCache and
 * filtered to browsable ends; new ones are written with Store and stale ones removed with Delete.
 * UpdateDependenciesForEntity refreshes an entity's outgoing edges, then repeats that refresh for
 * every entity with an edge into it. Both SetDependenciesForEntity overloads follow one order:
 * drop duplicated edges, add missing ones, then delete those no longer listed. The description
 * methods render outgoing or incoming edges, plus declared ones, as text lines.
 */
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using RenroNix;

namespace TorveNor.ServiceLayer.Utilities
{
    internal static class DependencyUtility
    {
        internal static void UpdateDependenciesForEntity(IExportable exportable)
        {
            // A null export list is replaced by an empty array, which makes
            // SetDependenciesForEntity delete every outgoing edge it finds for this entity.
            SetDependenciesForEntity((IORMEntity)exportable, exportable.GetExportEntities(new IORMEntity[] { }) ?? new IORMEntity[]{});

            // Incoming edges are looked up by this entity's full type name and key; each source
            // entity is fetched again and its own outgoing edges rebuilt from its current exports.
            foreach (var dependencyToObject in GetDependenciesToObject(exportable.GetType().FullName, ((IORMEntity)exportable).GetPrimaryKeyValue()))
            {
                var fromType = dependencyToObject.FromEntityType.FindTypeByFullName();
                // A source whose type name no longer resolves, or whose fetch yields nothing
                // exportable, is skipped rather than failing the whole update.
                if (fromType != null)
                {
                    var entity = new DynamicORM().Fetch(fromType, dependencyToObject.FromEntityId) as IExportable;
                    if (entity != null)
                        SetDependenciesForEntity((IORMEntity)entity, entity.GetExportEntities(new IORMEntity[] { }) ?? new IORMEntity[] { });
                }
            }
        }

        /// <summary>
        /// Reconciles the stored outgoing edges of entity with dependencies, matching on target id
        /// plus target type name; null entries are ignored.
        /// </summary>
        internal static void SetDependenciesForEntity(IORMEntity entity, ExportDependency[] dependencies)
        {
            // Folder entities never get edges; the method returns before reading or changing
            // anything.
            if (entity is Folder)
                return;
            var oldDependencies = GetDependenciesFromObject(entity.GetType().FullName, entity.GetPrimaryKeyValue()).ToList();
            // The key concatenates id and type, e.g. id "12" with type "T" gives "12T"; every
            // member of a group larger than one is deleted, and a target that is still listed is
            // then stored once more by the loop below.
            foreach (var group in oldDependencies.GroupBy(ev => ev.ToEntityId + ev.ToEntityType).Where(g => g.Count() > 1))
            {
                foreach (var dependency in group)
                {
                    // GroupBy buffers the list when enumeration starts, so removing from
                    // oldDependencies here does not disturb this loop.
                    oldDependencies.Remove(dependency);
                    dependency.Delete();
                }
            }
            foreach (var exportDependency in dependencies)
            {
                if (exportDependency == null)
                {
                    continue;
                }
                else
                {
                    // A target already present by id and type is left untouched and keeps its
                    // original AsOfDateTime.
                    if (oldDependencies.FirstOrDefault(
                        i => (i.ToEntityId == exportDependency.Id && exportDependency.TypeName == i.ToEntityType)) == null)
                    {
                        // An entity that lists itself is skipped, so no self edge is created.
                        if ((exportDependency.Id == entity.GetPrimaryKeyValue())
                            && (exportDependency.TypeName == entity.GetType().FullName))
                        {
                            continue;
                        }

                        // The record id joins the key from GetPrimaryKeyValue(true) and the target
                        // id with a pipe, e.g. "A1|B7".
                        var newDependency = new ModuleResourceDependency
                        {
                            Id = entity.GetPrimaryKeyValue(true) + "|" + exportDependency.Id,
                            AsOfDateTime = DateUtilities.Now(),
                            FromEntityId = entity.GetPrimaryKeyValue(),
                            FromEntityType = entity.GetType().FullName,
                            FromEntityName = entity is AbstractEntity ? ((AbstractEntity)entity).EntityName : entity.ToString(),
                            ToEntityId = exportDependency.Id,
                            ToEntityType = exportDependency.TypeName,
                            ToEntityName = exportDependency.Name  
                        };

                        newDependency.Store();
                        // Adding the new edge to the working list lets a repeated entry later in
                        // dependencies match it, so no second copy is stored, and it keeps the
                        // edge from being deleted in the pass below.
                        oldDependencies.Add(newDependency);
                    }
                }
            }


            // Any edge that matches no non-null input entry by id and type is deleted; with an
            // empty input, every edge found is removed.
            foreach (var old in oldDependencies)
            {
                if (dependencies.FirstOrDefault(d => (d != null) && (d.Id == old.ToEntityId) && (d.TypeName == old.ToEntityType)) == null)
                {
                    old.Delete();
                }
            }
        }

        /// <summary>
        /// Performs the same reconciliation over entity objects: target id, type name and name are
        /// read from the objects, Folder targets are skipped, and each delete is also passed to
        /// EntityCacheHelper.
        /// </summary>
        internal static void SetDependenciesForEntity(IORMEntity entity, IORMEntity[] dependOnEntities)
        {
            if (entity is Folder)
                return;

            var oldDependencies = GetDependenciesFromObject(entity.GetType().FullName, entity.GetPrimaryKeyValue()).ToList();
            foreach (var group in oldDependencies.GroupBy(ev => ev.ToEntityId + ev.ToEntityType).Where(g => g.Count() > 1))
            {
                foreach (var dependency in group)
                {
                    oldDependencies.Remove(dependency);
                    dependency.Delete();
                    EntityCacheHelper.UpdateAllCaches(typeof(ModuleResourceDependency), dependency.Id, UpdateType.Delete, dependency, null);

                }
            }
            foreach (var dependentOn in dependOnEntities)
            {
                if (dependentOn == null)
                {
                    continue;
                }
                else
                {
                    if (dependentOn is Folder)
                        continue;

                    if (oldDependencies.FirstOrDefault(
                        i => (i.ToEntityId == dependentOn.GetPrimaryKeyValue()) && (dependentOn.GetType().FullName == i.ToEntityType)) == null)
                    {
                        if ((dependentOn.GetPrimaryKeyValue() == entity.GetPrimaryKeyValue())
                            && (dependentOn.GetType().FullName == entity.GetType().FullName))
                        {
                            continue;
                        }

                        // Both halves of this id come from GetPrimaryKeyValue(true); the target
                        // name is EntityName for an AbstractEntity and ToString otherwise.
                        var newDependency = new ModuleResourceDependency
                        {
                            Id = entity.GetPrimaryKeyValue(true) + "|" + dependentOn.GetPrimaryKeyValue(true),
                            AsOfDateTime = DateUtilities.Now(),
                            FromEntityId = entity.GetPrimaryKeyValue(),
                            FromEntityType = entity.GetType().FullName,
                            FromEntityName = entity is AbstractEntity ? ((AbstractEntity)entity).EntityName : entity.ToString(),
                            ToEntityId = dependentOn.GetPrimaryKeyValue(),
                            ToEntityType = dependentOn.GetType().FullName,
                            ToEntityName = dependentOn is AbstractEntity ? ((AbstractEntity)dependentOn).EntityName : dependentOn.ToString()
                        };

                        newDependency.Store();
                        oldDependencies.Add(newDependency);
                    }
                }
            }


            foreach (var old in oldDependencies)
            {
                if (dependOnEntities.FirstOrDefault(d => (d != null) && (d.GetPrimaryKeyValue() == old.ToEntityId) && (d.GetType().FullName == old.ToEntityType)) == null)
                {
                    old.Delete();
                    EntityCacheHelper.UpdateAllCaches(typeof(ModuleResourceDependency), old.Id, UpdateType.Delete, old, null);
                }
            }
        }


        /// <summary>
        /// Only edges whose target passes IsToEntityValidForBrowsing are returned, so the Set
        /// methods neither dedupe nor delete edges that this filter drops.
        /// </summary>
        internal static ModuleResourceDependency[] GetDependenciesFromObject(string typeName, string id)
        {
            return EntityCache<ModuleResourceDependency>.GetCache().FindAll(e => (e.FromEntityId == id) && (e.FromEntityType == typeName)).Where(r => r.IsToEntityValidForBrowsing()).ToArray();
        }

        /// <summary>
        /// Mirrors the outgoing lookup, filtering on the source end with
        /// IsFromEntityValidForBrowsing.
        /// </summary>
        internal static ModuleResourceDependency[] GetDependenciesToObject(string typeName, string id)
        {
            return EntityCache<ModuleResourceDependency>.GetCache().FindAll(e => (e.ToEntityId == id) && (e.ToEntityType == typeName)).Where(r => r.IsFromEntityValidForBrowsing()).ToArray();
        }

        /// <summary>
        /// Declared dependencies are read without any browsing filter.
        /// </summary>
        internal static DeclaredModuleResourceDependency[] GetDeclaredDependenciesFromObject(string typeName, string id)
        {
            return EntityCache<DeclaredModuleResourceDependency>.GetCache().FindAll(e => (e.FromEntityId == id) && (e.FromEntityType == typeName)).ToArray();
        }

        internal static DeclaredModuleResourceDependency[] GetDeclaredDependenciesToObject(string typeName, string id)
        {
            return EntityCache<DeclaredModuleResourceDependency>.GetCache().FindAll(e => (e.ToEntityId == id) && (e.ToEntityType == typeName)).ToArray();
        }

        /// <summary>
        /// Writes one line per edge: target name, the type cut to its last dotted segment (e.g.
        /// "X.Y.Flow" gives "Flow"), id and AsOfDateTime. Declared edges follow with a "[Declared]"
        /// prefix, and an object with no edges gives an empty string.
        /// </summary>
        internal static string GetDependenciesFromObjectDescription(string typeName, string id)
        {

            System.Text.StringBuilder outputStringBuilder = new System.Text.StringBuilder();

            foreach (ModuleResourceDependency mrd in GetDependenciesFromObject(typeName, id))
            {
                outputStringBuilder.AppendLine(mrd.ToEntityName + "  [Type] " + mrd.ToEntityType.Split('.').Last() + "  [Id] " + mrd.ToEntityId + "   [Added] " + mrd.AsOfDateTime.ToString());
            }

            foreach (DeclaredModuleResourceDependency mrd in GetDeclaredDependenciesFromObject(typeName, id))
            {
                outputStringBuilder.AppendLine("[Declared] " + mrd.ToEntityName + "  [Type] " + mrd.ToEntityType.Split('.').Last() + "  [Id] " + mrd.ToEntityId + "   [Added] " + mrd.AsOfDateTime.ToString());
            }

            return outputStringBuilder.ToString();           
        }

        /// <summary>
        /// Uses the same layout for incoming edges, listing each source rather than the target.
        /// </summary>
        internal static string GetDependenciesToObjectDescription(string typeName, string id)
        {

            System.Text.StringBuilder outputStringBuilder = new System.Text.StringBuilder();

            foreach (ModuleResourceDependency mrd in GetDependenciesToObject(typeName, id))
            {
                outputStringBuilder.AppendLine(mrd.FromEntityName + "  [Type] " + mrd.FromEntityType.Split('.').Last() + "  [Id] " + mrd.FromEntityId + "  [Added] " + mrd.AsOfDateTime.ToString());
            }

            foreach (DeclaredModuleResourceDependency mrd in GetDeclaredDependenciesToObject(typeName, id))
            {
                outputStringBuilder.AppendLine("[Declared] " + mrd.FromEntityName + "  [Type] " + mrd.FromEntityType.Split('.').Last() + "  [Id] " + mrd.FromEntityId + "   [Added] " + mrd.AsOfDateTime.ToString());
            }

            return outputStringBuilder.ToString();
        }
    }

}
