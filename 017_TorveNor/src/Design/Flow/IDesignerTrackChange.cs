namespace TorveNor.Design.Flow
{
    /// <summary>
    /// This interface defines behavior that can be set on changes that happens to its entity objects
    /// </summary>
    public interface IDesignerTrackChange
    {
        /// <summary>
        /// This method is used to determine whether this behavior has been changed
        /// </summary>
        /// <returns>true if this behavior has been changed, false otherwise</returns>
        bool IsChanged();

        /// <summary>
        /// This method is used to reset the internal state of the behavior such that it is no longer marked changed
        /// </summary>
        void ResetChanged();

        /// <summary>
        /// This method is used to mark the behavior as changed
        /// </summary>
        void SetChanged();
    }
}
