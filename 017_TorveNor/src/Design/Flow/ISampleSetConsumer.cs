/*
 * Holds sample set providers, a default sample set id and a sync policy; SetSampleSet takes a
 * report id.
 */
using TorveNor.Design.Flow.Service.Debugging.Samples;

namespace TorveNor.Design.Flow
{
    public interface ISampleSetConsumer
    {
        ISampleSetDataProvider[] SampleSetProviders { get; set; }
        string DefaultSampleSetId { get; set; }
        SyncSampleDataPolicy SyncSamplePolicy { get; set; }
        bool CanLoadSampleSet { get; }
        void SetSampleSet(string reportId);
    }
}
