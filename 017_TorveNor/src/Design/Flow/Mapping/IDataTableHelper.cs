using System.ComponentModel;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Description of how the consumer/producer interact with the underlying data
/// </summary>
public interface IDataConsumerMetadataProvider
{
    /// <summary>
    /// Extra information about one input that the designer uses to show how the step uses it.
    /// </summary>
    DataDescriptionInformation GetDataDescriptionInfo(DataDescription data);
}

/// <summary>
/// Description of how the consumer/producer interact with the underlying data
/// </summary>
public interface IDataProducerMetadataProvider
{
    /// <summary>
    /// Extra information about one outcome scenario, used by the designer.
    /// </summary>
    OutcomeScenarioInformation GetOutcomeScenarioInfo(OutcomeScenarioData data);
}
