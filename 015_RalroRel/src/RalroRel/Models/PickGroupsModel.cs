namespace RalroRel.Models
{
    /// <summary>
    /// Request model for a pick groups action on one entity, or on several (EntityInfo, the entities
    /// as JSON).
    /// </summary>
    public class PickGroupsModel
    {
        public string EntityId { get; set; }
        public string ActionUniqueName { get; set; }
        public string EntityInfo { get; set; }
        public string[] GroupIds { get; set; }
    }
}
