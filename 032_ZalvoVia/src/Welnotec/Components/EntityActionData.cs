/*
 * Pairs an entity id with its type name; the empty constructor leaves both null so they can be set
 * later through the properties.
 */
using TorveNor.Design.Properties;

namespace Welnotec.Components
{
    public class EntityActionData
    {
        public EntityActionData(string entityId, string entityTypeName)
        {
            EntityId = entityId;
            EntityTypeName = entityTypeName;
        }

        public EntityActionData()
        {
        }

        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
    }
}
