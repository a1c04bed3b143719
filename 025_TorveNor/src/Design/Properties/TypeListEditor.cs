/*
 * A dropdown selection editor that starts with an empty fixed option list and LabelAtTop false.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Data;
using TorveNor.Design.Flow;

namespace TorveNor.Design.Properties
{
    public class TypeListEditor : SelectStringEditorAttribute
    {
        private string selectionTypeName;

        public TypeListEditor() : base(new string[0], SelectStringEditorType.DropdownList, false)
        {
        }
    }
}
