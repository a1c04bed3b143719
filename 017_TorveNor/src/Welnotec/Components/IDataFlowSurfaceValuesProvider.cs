namespace Welnotec.Components
{
    /// <summary>
    /// A control that takes the whole surface data, not only the changed values, when a data flow
    /// updates it.
    /// </summary>
    public interface IDataFlowSurfaceValuesProvider
    {
    }
}
