/*
 * Contracts for declaring consumed inputs and produced outcome scenarios, a string-keyed
 * dictionary that can read a value without resolving references, and a step-done callback.
 */
using TorveNor.Utilities;
using System.Collections.Generic;
using System.Collections;

namespace TorveNor.Design.Flow.Mapping
{
    public interface IDataConsumer
    {
        DataDescription[] InputData { get; }
    }

    public interface IDataProducer
    {
        OutcomeScenarioData[] OutcomeScenarios { get; }
    }

    public interface IReferenceAwareDictionary : IDictionary<string, object>
    {
        object GetDataWithoutResolvingReference(string name);
    }

    public delegate void StepDone(ResultData data);
}
