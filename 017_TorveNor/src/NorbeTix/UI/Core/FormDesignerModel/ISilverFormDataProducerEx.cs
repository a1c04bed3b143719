/*
 * Adds a ProduceData overload that takes many outcome paths and returns nested dictionaries.
 */
using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataProducerEx : ISilverFormDataProducer
    {
        Dictionary<string, Dictionary<String, Object>> ProduceData(string[] outcomePaths);
    }
}
