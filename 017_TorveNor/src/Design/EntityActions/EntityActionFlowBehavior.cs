namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Flow type for actions offered on a single entity of the folder's entity type.
    /// </summary>
    public class EntityActionFlowBehavior : BaseEntityActionFlowBehavior
    {
        public override string Name => "Entity Action Flow";
    }
}
