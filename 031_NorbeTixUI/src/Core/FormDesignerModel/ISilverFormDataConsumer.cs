/*
 * Extends the mapping data consumer so a form component can take in named values.
 */
using TorveNor.Design.Flow.Mapping;
using System.Collections.Generic;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataConsumer : IDataConsumer
    {
        void ConsumeData(IDictionary<string, object> data);
    }
}
