namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Use this interface on classes that want to provide special text for file templates.
    /// </summary>
    public interface IMergable
    {
        /// <summary>
        /// Return a special text result based on your implementation.
        /// </summary>
        string GetString();
    }
}
