namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Provides methods to calculate an object's recursive size.
    /// </summary>
    public interface IObjectSize
    {
        /// <summary>
        /// Gets the object's size and sub object and puts the results into data.
        /// </summary>
        /// <param name="data">object data to be set</param>
        void GetObjectSize(ObjectSizeData data);
    }
}
