/*
 * Contract for named providers that decide whether they apply to an AbstractTextMerge field,
 * describe its data definitions, and turn incoming DataPair values into output pairs.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Text
{
    public interface IMergeDataFactory
    {
        string Name { get; }
        bool Applies(AbstractTextMerge field);
        DataDescription[] GetDataDefinitions(AbstractTextMerge field);
        DataPair[] GetData(AbstractTextMerge field, DataPair[] data);
    }
}
