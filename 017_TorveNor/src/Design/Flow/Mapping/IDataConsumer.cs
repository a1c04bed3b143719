using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Declares the required inputs for the step
/// </summary>
public interface IDataConsumer
{
    DataDescription[] InputData
    {
        get;
    }
}
