namespace TorveNor.Design.Properties
{
    /// <summary>
    /// A form component that can replace another on the designer surface; the named properties are
    /// carried over from the replaced component.
    /// </summary>
    public interface IComponentReplacement
    {
        string[] GetMergeProperties();
    }
}
