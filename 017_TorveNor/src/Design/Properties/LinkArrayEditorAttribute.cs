/*
 * Array editor attribute that always names the same editor type string and, unless a name is
 * given, the MVC view "LinkArrayEditor". The constructors choose the view name, a height, a sort
 * order, or which of add, delete, edit and move up/down to disable. Each passes these choices to
 * ArrayTypeEditorAttribute, with ascending order wherever a sort order is taken but not supplied.
 */
using TorveNor.Utilities.Data;
using System;

namespace TorveNor.Design.Properties
{
    public class LinkArrayEditorAttribute : ArrayTypeEditorAttribute
    {
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.LinkArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_NAME = "LinkArrayEditor";

        private Log log = new Log(typeof(LinkArrayEditorAttribute));

        public LinkArrayEditorAttribute()
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, ArraySortOrder.Ascending)
        {
        }

        public LinkArrayEditorAttribute(string editorName)
            : base(EDITOR_TYPE_NAME, editorName, ArraySortOrder.Ascending)
        {
        }

        public LinkArrayEditorAttribute(double height)
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, height)
        {
        
        }

        /// <summary>
        /// A use with no arguments binds to the parameterless constructor instead, since C# prefers
        /// the overload needing no defaults; both give ascending order.
        /// </summary>
        public LinkArrayEditorAttribute(ArraySortOrder sortOrder = ArraySortOrder.Ascending)
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, sortOrder)
        { 
        }

        /// <summary>
        /// disableAdd has no default, so it is what selects this overload; note that the base call
        /// takes disableMoveUpDown before sortOrder.
        /// </summary>
        public LinkArrayEditorAttribute(bool disableAdd, bool disableDelete = false, bool disableEdit = false, ArraySortOrder sortOrder = ArraySortOrder.Ascending, bool disableMoveUpDown = false)
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, disableAdd, disableDelete, disableEdit, disableMoveUpDown, sortOrder)
        {
        }
    }
}
