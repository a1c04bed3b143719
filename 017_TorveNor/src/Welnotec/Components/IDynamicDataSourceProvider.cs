namespace Welnotec.Components
{
    /// <summary>
    /// Marks a component whose rows come from a data source it builds at run time.
    /// </summary>
    public interface IDynamicDataSourceProvider
    {
    }
}
