/*
 * Extends IDataConsumer so that a component takes a name-to-value dictionary and exposes a
 * settable return value.
 */
using System.Collections.Generic;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataConsumer : IDataConsumer
    {
        void ConsumeData(IDictionary<string, object> data);

        object ConsumeDataReturnValue { get; set; }
    }
}
