/*
 * Puts an array of EntityAction objects into dependency order. It reduces each action to an
 * EntitySortInfo holding its entity id and type name, then runs DependencySort on that list. It
 * maps the sorted ids back to the original actions and copies the sorter's error messages.
 */
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer
{
    public class EntityActionSort
    {
        public EntityActionSort()
        {
        }
        public EntityActionSort(EntityAction[] selectedEntities) : this()
        {
            SelectedEntityActions = selectedEntities;
        }

        public EntityAction[] SelectedEntityActions { get; set; }
        public List<EntityAction> SortedEntityActions { get; set; }

        public List<string> Errors { get; set; }

        public static EntityActionSort GetSortedEntityActions(EntityAction[] selectedEntities)
        {
            EntityActionSort entityActionSort = new EntityActionSort(selectedEntities);
            // For an empty array, SortedEntityActions and Errors are both left null.
            if (selectedEntities.Length > 0)
            {
                DependencySort dependencySort = new DependencySort(entityActionSort.ConvertToEntitySortInfo());
                List<EntitySortInfo> sortedEntities = dependencySort.GetSortedEntities();
                entityActionSort.SortedEntityActions = entityActionSort.ConvertToEntityAction(sortedEntities);
                entityActionSort.Errors = dependencySort.Errors;
            }
            return entityActionSort;
        }

        private List<EntitySortInfo> ConvertToEntitySortInfo()
        {
            List<EntitySortInfo> entities = new List<EntitySortInfo>();
            foreach (var selectedEntity in SelectedEntityActions)
            {
                // A null action still produces an entry, with a null id and a null type name.
                entities.Add(new EntitySortInfo(selectedEntity?.EntityId, selectedEntity?.EntityTypeName));
            }
            return entities;
        }

        private List<EntityAction> ConvertToEntityAction(List<EntitySortInfo> entitySortsInfo)
        {
            List<EntityAction> entityActions = new List<EntityAction>();
            foreach (var entity in entitySortsInfo)
            {
                // Actions are matched by EntityId only, so when two actions share an id, the first
                // one is used.
                var entityAction = SelectedEntityActions?.FirstOrDefault(t => t.EntityId == entity.Id);
                if (entityAction != null)
                {
                    entityActions.Add(entityAction);
                }
            }
            return entityActions;
        }
    }
}
