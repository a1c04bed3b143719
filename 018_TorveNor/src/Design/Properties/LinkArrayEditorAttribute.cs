using System;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// An attribute that specifies that the LinkArrayEditor should be used.
    /// </summary>
    public class LinkArrayEditorAttribute : ArrayTypeEditorAttribute
    {
        /// <summary>
        /// The editor type name.
        /// </summary>
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.LinkArrayEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";

        /// <summary>
        /// The MVC editor type.
        /// </summary>
        private const string MVC_EDITOR_NAME = "LinkArrayEditor";

        /// <summary>
        /// The log for this attribute.
        /// </summary>
        private Log log = new Log(typeof(LinkArrayEditorAttribute));

        /// <summary>
        /// Creates an instance of this attribute.
        /// </summary>
        public LinkArrayEditorAttribute() : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, ArraySortOrder.Ascending)
        {
        }

        /// <summary>
        /// Creates an instance of this attribute.
        /// </summary>
        public LinkArrayEditorAttribute(double height) : base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, height)
        {
        }

        /// <summary>
        /// Creates an instance of this attribute.
        /// </summary>
        public LinkArrayEditorAttribute(ArraySortOrder sortOrder = ArraySortOrder.Ascending) :
            base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, sortOrder)
        {
        }

        /// <summary>
        /// Creates an instance of this attribute.
        /// </summary>
        public LinkArrayEditorAttribute(bool disableAdd, bool disableDelete, bool disableEdit, ArraySortOrder sortOrder = ArraySortOrder.Ascending, bool disableMoveUpDown = false) :
            base(EDITOR_TYPE_NAME, MVC_EDITOR_NAME, disableAdd, disableDelete, disableEdit, disableMoveUpDown, sortOrder)
        {
        }
    }
}
