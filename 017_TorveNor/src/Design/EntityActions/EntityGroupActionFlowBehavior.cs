namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Flow type for group actions offered on entities of the folder's entity type.
    /// </summary>
    public class EntityGroupActionFlowBehavior : BaseEntityActionFlowBehavior
    {
        public override string Name => "Entity Group Action Flow";
    }
}
