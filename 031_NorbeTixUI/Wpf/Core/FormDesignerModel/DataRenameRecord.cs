// The data rename types of ISilverFormComponent's members, written from it: nothing implements or calls those members, so the types hold no members
namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// One rename of a form's data label, passed to ISilverFormComponent.DataLabelRenamed.
    /// </summary>
    public class DataRenameRecord
    {
    }

    public static class FlowMode
    {
        /// <summary>
        /// The old and new name of a renamed datum, passed to ISilverFormComponent.DataPickerCallback.
        /// </summary>
        public class Item
        {
        }
    }
}
