/*
 * A dropdown selection editor that starts with an empty fixed option list and LabelAtTop false,
 * and records the entity type and, optionally, the name of a folder ID property.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Properties
{
    public class TypeEntityEditorAttribute : SelectStringEditorAttribute
    {
        private Type selectionType;
        private string folderIDPropertyName;
        private Boolean isSort;

        public TypeEntityEditorAttribute(Type type) : base(new string[0], SelectStringEditorType.DropdownList, false)
        {
            this.selectionType = type;
        }
        public TypeEntityEditorAttribute(Type type, string folderIDPropertyName) : this(type)
        {
            this.folderIDPropertyName = folderIDPropertyName;
        }
    }
}
