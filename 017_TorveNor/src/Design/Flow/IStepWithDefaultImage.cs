
/*
 * Lets a step report whether it offers a default image, and its id.
 */
namespace TorveNor.Design.Flow
{
    public interface IStepWithDefaultImage
    {
        bool HasDefaultImage { get; }
        string DefaultImageId { get; }
    }
}
