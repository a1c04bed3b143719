/*
 * Where an editor's label sits: nowhere, left, or above.
 */
namespace NorbeTix.UI.Core
{
    public enum PropertyEditorLabelPlacement
    {
        None,
        Left,
        Top
    }
}
