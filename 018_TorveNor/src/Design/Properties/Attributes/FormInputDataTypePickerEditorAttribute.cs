/*
 * Entity picker that takes its pickable types from a shared constant instead of from a constructor
 * argument.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormInputDataTypePickerEditorAttribute : EntityPickerEditorAttribute
    {
        public FormInputDataTypePickerEditorAttribute(string rootFolderID, string title, bool showCurrentFolderNode = true, bool showParentFolderNode = false, bool showRootFolderNode = true, PickerActions actions = PickerActions.Default)
            : base(new Type[] { }, rootFolderID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode, actions)
        {
            // Runs after the base constructor has stored the empty Type array, so this assignment
            // replaces it with the full pickable set.
            typesInfo = Constants.ALL_PICKABLE_TYPES;
        }
    }
}
