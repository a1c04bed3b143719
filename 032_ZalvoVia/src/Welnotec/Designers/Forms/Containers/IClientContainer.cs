
/*
 * Declares a contract exposing a read-only array of client child information.
 */
namespace Welnotec.Designers.Forms.Containers
{
    public interface IClientContainer
    {
        SilverContainerChildInfo[] ClientChildrenInfo { get; }
    }
}
