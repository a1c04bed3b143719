/*
 * Single-method hook that a type implements to receive a BeforeRead call.
 */
namespace TorveNor.Design.ConfigurationStorage
{
    public interface IBeforeRead
    {
        void BeforeRead();
    }
}
