/*
 * A single parameterless Initialize call that implementers carry out.
 */
namespace TorveNor.ServiceLayer
{
    public interface IInitializable
    {
        void Initialize();
    }
}
