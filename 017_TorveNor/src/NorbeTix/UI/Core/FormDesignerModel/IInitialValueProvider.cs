/*
 * Form data consumer that also exposes an initial value as an object.
 */
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface IInitialValueProvider : ISilverFormDataConsumer
    {
        object InitialValue { get; }
    }
}
