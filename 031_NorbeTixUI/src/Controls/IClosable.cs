/*
 * Anything that can be closed through a single parameterless call.
 */
namespace NorbeTix.UI.Controls
{
    public interface IClosable
    {
        void Close();
    }
}
