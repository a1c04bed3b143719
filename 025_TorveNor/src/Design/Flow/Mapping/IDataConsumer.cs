namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Allows the implementing class to describe what class of data
    /// it expects, giving the user the option to map individual portions.
    /// </summary>
    public interface IDataConsumer
    {
        /// <summary>
        /// Each description is one portion of data that the user can map.
        /// </summary>
        DataDescription[] InputData {get;}
    }
}
