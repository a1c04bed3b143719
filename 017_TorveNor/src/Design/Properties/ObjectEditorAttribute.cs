/*
 * Declares an editor for a class or interface; several may be applied, and they are inherited by
 * subtypes. One constructor sets a single editor class name. The other sets an MVC editor class
 * and group name and leaves EditorClassName null. EditorDescription and the MVC names can also be
 * set as named attribute arguments.
 */
using System;

namespace TorveNor.Design.Properties
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = true, Inherited = true)]
    public class ObjectEditorAttribute : System.Attribute
    {
        public string EditorClassName { get; private set; }
        public ObjectEditorType EditorType { get; private set; }
        public string EditorName { get; private set; }

        public string EditorDescription { get; set; }

        public string MvcEditorClassName { get; set; }

        public string MvcEditorGroupName { get; set; }


        public ObjectEditorAttribute(string editorClassName, ObjectEditorType editorType, string editorName)
        {
            this.EditorClassName = editorClassName;
            this.EditorType = editorType;
            this.EditorName = editorName;
        }


        public ObjectEditorAttribute(string mvcEditorClassName, string mvcEditorGroupName, ObjectEditorType editorType, string editorName)
        {
            this.MvcEditorClassName = mvcEditorClassName;
            this.MvcEditorGroupName = mvcEditorGroupName;
            this.EditorType = editorType;
            this.EditorName = editorName;
        }

    }
}
