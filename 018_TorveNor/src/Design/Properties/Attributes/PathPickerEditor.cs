/*
 * Folder picker that swaps in the path picker editor names. It keeps a null root folder id, the
 * "Pick Folder" title and visible folders.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
    public class PathPickerEditor : FolderPickerEditorAttribute
    {
        /// <summary>
        /// Redeclared here because the base class's editor name constants are private.
        /// </summary>
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.PathPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "PathPickerEditor";

        public PathPickerEditor()
            : base(null, "Pick Folder", PickerFolderVisibility.Visible, EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME)
        { }
    }
}
