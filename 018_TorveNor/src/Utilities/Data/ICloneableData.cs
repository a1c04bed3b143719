namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// Meant for in-memory copies, not for serialization.
    /// </summary>
    public interface ICloneableData
    {
        //this should not be serializable - it is to be used for in memory cloning
        object CloneData();
    }
}
