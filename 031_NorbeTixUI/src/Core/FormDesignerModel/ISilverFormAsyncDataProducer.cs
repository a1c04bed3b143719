/*
 * Produces data for a form outcome path as a name-to-value map; the extended form takes several
 * paths and returns one such map per string key.
 */
using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormAsyncDataProducer
    {
       Dictionary<String, Object> ProduceAsyncData(String outcomePath);
    }

    public interface ISilverFormAsyncDataProducerEx : ISilverFormAsyncDataProducer
    {
        Dictionary<String, Dictionary<String, Object>> ProduceAsyncData(String[] outcomePaths);
    }
}
