/*
 * Contract for a data producer with a parameterless Submit call.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormSubmittableDataProducer
    {
        void Submit();
    }
}
