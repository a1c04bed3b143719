using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer
{
    public class EntitySortInfo
    {
        public EntitySortInfo(string id, string typeName)
        {
            Id = id;
            TypeName = typeName;
        }
        public string Id { get; set; }
        public string TypeName { get; set; }
        public string EntityName { get; set; }
        public int Order { get; set; }
        public Data.ORMapper.EntityHeaderData EntityHeaderData { get; set; }

    }

    /// <summary>
    /// Orders selected entities so that the ones an entity depends on come before it, and collects
    /// messages for loops and for dependencies outside the selection.
    /// </summary>
    public class DependencySort
    {
        public DependencySort()
        {
            Errors = new List<string>();
        }
        public DependencySort(List<EntitySortInfo> entityActions) : this()
        {
            selectedEntities = entityActions;
            sortedEntities = new List<EntitySortInfo>();
            dependentEntities = new List<EntitySortInfo>();
        }
        public List<EntitySortInfo> selectedEntities { get; set; }
        public List<EntitySortInfo> sortedEntities { get; set; }
        public List<EntitySortInfo> dependentEntities { get; set; }
        public List<string> Errors { get; set; }

        public void SortDependencies(List<EntitySortInfo> entities)
        {
            foreach (var entity in entities)
            {
                // Only the dependency ids are matched against the selection; names are used just
                // for the messages.
                var dependencies = RenroNix.ModuleResourceDependency.GetDependenciesToObject(entity.TypeName, entity.Id); // Get dependencies for the entity
                if (dependencies != null && dependencies.Length > 0)
                {
                    // An entity that was already entered but is not yet sorted is being revisited
                    // from inside its own dependency chain, which means a loop.
                    if (dependentEntities.Any(t => t.Id == entity.Id)
                        && !sortedEntities.Any(t => t.Id == entity.Id))
                    {
                        Errors.Add("Recurssive dependencies found for entity '" + dependencies[0].ToEntityName + "'");
                    }

                    //if the entity is not in the dependency list then it should be added
                    if (!dependentEntities.Any(t => t.Id == entity.Id))
                    {
                        dependentEntities.Add(entity);
                        //get list of selected entities matching with dependencies 
                        var dependentEntityActions = selectedEntities.Where(t => dependencies.Select(d => d.FromEntityId).Contains(t.Id)).ToList();

                        // if the list contains all the dependent entities in that case apply this function recursively so we dont have to go thought enire list everytime
                        if (dependentEntityActions != null && dependentEntityActions.Count() > 0 && dependentEntityActions.Count() == dependencies.Length)
                        {
                            SortDependencies(dependentEntityActions);
                        }
                        else
                        {
                            //check if the entity is already in the sorted list op not
                            if (!sortedEntities.Any(t => t.Id == entity.Id))
                            {
                                Errors.Add(dependencies[0].ToEntityName + " is used by " + string.Join(", ", dependencies.Select(t => t.FromEntityName).ToArray()) + ".");
                            }
                        }
                    }
                }
                //add the entity to a sorted list so that any parent entities does not repeat it
                if (!sortedEntities.Any(t => t.Id == entity.Id))
                {
                    sortedEntities.Add(entity);
                }
            }
        }

        public List<EntitySortInfo> GetSortedEntities()
        {
            // A null or empty selection gives an empty list and no errors.
            if (selectedEntities?.Count() > 0)
            {
                SortDependencies(selectedEntities);
                return sortedEntities;
            }
            return new List<EntitySortInfo>();
        }
    }
}
