namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Defines what the scenario outputs should be for the oldStepResult
/// </summary>
public interface IDataProducer
{
    OutcomeScenarioData[] OutcomeScenarios
    {
        get;
    }
}
