namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Implemented on an IDataConsumer, this interface can allow
    /// an implementing class to provide additional metadata for
    /// each data description.
    /// </summary>
    public interface IDataConsumerMetadataProvider
    {
        /// <summary>
        /// The return type matches IFlowStepWrapper.GetDataDescriptionInfo, so wrappers can pass
        /// the result through.
        /// </summary>
        DataDescriptionInformation GetDataDescriptionInfo(DataDescription data);
    }
}
