/*
 * Entity picker attribute for form input data types. It forwards the folder, title, node
 * visibility and action options to its base unchanged.
 */
using System;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties.Attributes
{
    public class FormInputDataTypePickerEditorAttribute : EntityPickerEditorAttribute
    {
        public FormInputDataTypePickerEditorAttribute(string rootFolderID, string title, bool showCurrentFolderNode = true, bool showParentFolderNode = false, bool showRootFolderNode = true, PickerActions actions = PickerActions.Default)
            : base(new Type[0], rootFolderID, title, showCurrentFolderNode, showParentFolderNode, showRootFolderNode, actions)
        {
            // The base constructor runs first with an empty type list, then typesInfo is
            // overwritten, so the pickable set comes from Constants.ALL_PICKABLE_TYPES.
            this.typesInfo = Constants.ALL_PICKABLE_TYPES;
        }
    }
}
