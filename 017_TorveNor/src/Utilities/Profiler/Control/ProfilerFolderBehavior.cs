namespace TorveNor.Utilities.Profiler.Control
{
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Utilities;

    /// <summary>
    /// System folder of the profiler tool; it holds the stored profile results.
    /// </summary>
    public class ProfilerFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is ProfileResults;
        }
    }
}
