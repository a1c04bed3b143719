/*
 * Node kinds in the merge editor: a category or one of three data kinds.
 */
namespace NorbeTix.UI.Controls.RichText.Internal
{
    public enum MergeEditorNodeType
    {
        Category,
        Data,
        DynamicData,
        CalculatedData
    }
}
