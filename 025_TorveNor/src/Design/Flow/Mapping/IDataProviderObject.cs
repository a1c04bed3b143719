namespace TorveNor.Design.Flow.Mapping
{
    public interface IDataProviderObject
    {
        /// <summary>
        /// Sets the path to the data that this class represents
        /// WARNING: There is no error checking on this method, incorrect usage can
        /// lead to incorrect results.
        /// </summary>
        void SetPath(string name);
        /// <summary>
        /// Lists sub items as data descriptions, and values are read and written by name.
        /// </summary>
        DataDescription[] GetSubItems();
        object GetValue(string name);
        void SetValue(string name, object value);
    }
}
