/*
 * Data consumer that receives form data as a string-to-object dictionary.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataConsumer : IDataConsumer
    {
        void ConsumeData(IDictionary<string, object> data);
    }
}
