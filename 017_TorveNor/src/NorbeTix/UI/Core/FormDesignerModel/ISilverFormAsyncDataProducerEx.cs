/*
 * Adds to the async producer an overload that takes several outcome paths and returns nested
 * dictionaries.
 */
using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormAsyncDataProducerEx : ISilverFormAsyncDataProducer
    {
        Dictionary<string, Dictionary<String, Object>> ProduceAsyncData(string []outcomePaths);
    }
}
