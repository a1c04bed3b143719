namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Defines a class that can filter "designer" member metadata from class to be shown/hidden in represented designers.
    /// </summary>
    public interface IDataFilterProvider
    {
        /// <summary>
        /// Returns in designer functionality should be shown or not.
        /// </summary>
        /// <param name="name">name of member</param>
        /// <param name="dataTypeName">member data type</param>
        /// <param name="isList">is an array</param>
        /// <param name="isExtension">true if is an extension</param>
        bool Filter(string name, string dataTypeName, bool isList, bool isExtension);
    }
}
