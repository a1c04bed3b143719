/*
 * Interface for attributes whose OnException receives an
 * AspectOnExceptionMethodAttribute.OnExceptionData.
 */
namespace TorveNor.AOP
{
    public interface IOnExceptionMethodAttribute
    {
        void OnException(AspectOnExceptionMethodAttribute.OnExceptionData onExceptionData);
    }
}
