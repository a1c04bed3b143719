namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This interface is used to designate a class as a location to store accessor classes as extensions for defined classes.
    /// </summary>
    public interface IDataExtensionProvider
    {
        /// <summary>
        /// Accessors that this provider adds as extensions.
        /// </summary>
        IDataMemberAccessor[] Accessors { get;}
    }
}
