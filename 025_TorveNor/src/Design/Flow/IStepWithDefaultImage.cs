namespace TorveNor.Design.Flow
{
    /// <summary> Determines if a step implementing this interface has a default icon. </summary>
    public interface IStepWithDefaultImage
    {
        /// <summary> If it has a default image. </summary>
        bool HasDefaultImage { get; }
        /// <summary> The id of the image to be used. </summary>
        string DefaultImageId { get; }
    }
}
