namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Marks a type as something that can be placed on a flow: a step or an annotation. Step
    /// factories create flow entities for the designer.
    /// </summary>
    public interface IFlowEntity
    {
    }
}
