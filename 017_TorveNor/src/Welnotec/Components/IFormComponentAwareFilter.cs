namespace Welnotec.Components
{
    /// <summary>
    /// A report filter or data source that serves the data of one form component of type T.
    /// </summary>
    public interface IFormComponentAwareFilter<T>
    {
    }
}
