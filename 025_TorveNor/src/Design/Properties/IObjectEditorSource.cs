/*
 * Supplies the EditorInformation entries returned by GetEditors.
 */
namespace TorveNor.Design.Properties {
    public interface IObjectEditorSource {
        EditorInformation[] GetEditors();
    }
}
