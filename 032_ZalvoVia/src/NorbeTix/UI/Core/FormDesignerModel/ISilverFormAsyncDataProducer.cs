/*
 * Producers return named values for an outcome path. The Ex variant takes several paths and
 * returns one inner dictionary per string key.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormAsyncDataProducer
    {
        Dictionary<string, object> ProduceAsyncData(string outcomePath);
    }

    public interface ISilverFormAsyncDataProducerEx : ISilverFormAsyncDataProducer
    {
        Dictionary<string, Dictionary<string, object>> ProduceAsyncData(string[] outcomePaths);
    }
}
