/*
 * Folder picker attribute that shows a path picker editor titled "Pick Folder" with folders
 * visible. It passes null as the first base argument, along with its own two editor names.
 */
using System;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties.Attributes
{
    public class PathPickerEditor : FolderPickerEditorAttribute
    {
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.PathPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "PathPickerEditor";

        public PathPickerEditor() : base(null, "Pick Folder", PickerFolderVisibility.Visible, PathPickerEditor.EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        {
        }
    }
}
