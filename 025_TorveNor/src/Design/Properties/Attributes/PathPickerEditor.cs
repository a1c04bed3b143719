/*
 * Folder picker that swaps in the path picker editor names while keeping no root folder, the "Pick
 * Folder" title and Visible folders.
 */
namespace TorveNor.Design.Properties.Attributes
{
	public class PathPickerEditor : FolderPickerEditorAttribute
    {
		private const string EDITOR_TYPE_NAME = "Silverdark.Editors.PathPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_TYPE_NAME = "PathPickerEditor";

		public PathPickerEditor() : base((string)null, "Pick Folder", PickerFolderVisibility.Visible, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
        }
    }
}
