namespace TorveNor.Utilities.Data.ObjectComparison
{
    /// <summary>
    /// Indicates that an object has the ability ot check itself for identity (ObjectComparisonEquals is really only useful)
    /// when GUID cannot be used.
    /// </summary>
    public interface IObjectComparisonEquals
    {
        /// <summary>
        /// Identifies a data model as the same object, which may have different data characterisitcs, but represents
        /// the same object.
        /// </summary>
        /// <returns>Answers true/false depending on whether the other object is the same as this object.</returns>
        bool IsSameObject(object o);
    }

}
