namespace TorveNor.Design.Flow.Mapping
{
    /// <summary>
    /// Counterpart of IDataConsumer that describes data coming out instead of data going in.
    /// </summary>
    public interface IDataProducer
    {
        /// <summary>
        /// An array of possible data outcomes which the
        /// user can configure as other data elements or steps.
        /// </summary>
        OutcomeScenarioData[] OutcomeScenarios {get;}
    }
}
