/*
 * Subfolder variant that likewise returns false from CanBeSetByUser.
 */
namespace TorveNor.Design.Text
{
    public class TextMergeFlowsSubFolderBehavior : TextMergeFlowsFolderBehavior
    {
        public override bool CanBeSetByUser()
        {
            return false;
        }
    }
}
