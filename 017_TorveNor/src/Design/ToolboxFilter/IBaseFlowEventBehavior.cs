namespace TorveNor.Design.ToolboxFilter
{
    /// <summary>
    /// Marks the behavior of a flow that is itself run by a flow designer event (such as after
    /// save). Saving such a flow in the designer does not run the designer's before-save and
    /// after-save flows, so an event flow never triggers itself.
    /// </summary>
    public interface IBaseFlowEventBehavior
    {
    }
}
