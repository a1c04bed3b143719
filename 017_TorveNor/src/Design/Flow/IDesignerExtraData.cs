namespace TorveNor.Design.Flow
{
    /// <summary>
    /// An interface that healps set other types of extra data not attached specifically to a designer behavior - for the purposes of recalling it later.
    /// </summary>
    public interface IDesignerExtraData
    {
        /// <summary>
        /// Retrieves extra data about a designer behavior by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        object GetExtraData(string name);

        /// <summary>
        /// Sets extra data about a designer behavior via name/value pairs.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        void SetExtraData(string name, object value);
    }
}
