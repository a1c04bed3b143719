using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    /// <summary>
    /// System folder holding the saved data samples.
    /// </summary>
    public class SamplesFolderBehavior : SystemFolderBehavior
    {
        public override bool CanAddEntity(AbstractFolderEntity folderEntity)
        {
            return folderEntity is Sample;
        }
    }
}
