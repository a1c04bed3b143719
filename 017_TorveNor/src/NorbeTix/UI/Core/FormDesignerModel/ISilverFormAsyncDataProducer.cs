using System;
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    // This is an interface for components that need to produce more data after the form's screen.
    public interface ISilverFormAsyncDataProducer
    {
        /// <summary>
        /// Values come back as untyped objects keyed by string, so consumers must cast them.
        /// </summary>
        Dictionary<String, Object> ProduceAsyncData(string outcomePath);
    }
}
