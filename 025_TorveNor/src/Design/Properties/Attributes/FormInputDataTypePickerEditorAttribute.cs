/*
 * Entity picker whose selectable types come from Constants.ALL_PICKABLE_TYPES rather than from a
 * constructor type list. The folder node flags and actions pass straight to the base.
 */
using System;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormInputDataTypePickerEditorAttribute : EntityPickerEditorAttribute
    {
        public FormInputDataTypePickerEditorAttribute(string rootFolderID, string title, 
            bool showCurrentFolderNode = true,
            bool showParentFolderNode = false, 
            bool showRootFolderNode = true, 
            PickerActions actions = PickerActions.Default)
            : base
            (new Type[]{ }, rootFolderID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode, actions)
        {
            // Runs after the base constructor, so whatever the base stored from the empty Type
            // array is replaced here.
            typesInfo = Constants.ALL_PICKABLE_TYPES;
        }
    }
}
