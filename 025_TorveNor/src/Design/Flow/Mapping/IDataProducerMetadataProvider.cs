namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Implemented on an IDataProducer, this interface allows an implementing class
    /// to provide additional information and custom erroring rules for each
    /// scenario.
    /// </summary>
    public interface IDataProducerMetadataProvider
    {
        /// <summary>
        /// Same signature as IFlowStepWrapper.GetOutcomeScenarioInfo, taking a single scenario at a
        /// time.
        /// </summary>
        OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data);
    }
}
