/*
 * Attribute that selects the file picker editor and passes it a numeric file-type code.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    /// <summary>
    /// FilePickerEditorAttribute is used to show File Picker editor.
    /// </summary>
    public class FilePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
       
        public FileType FileType { get; private set; }

        /// <summary>
        /// Passes fixed desktop and MVC editor names to the base class; FileType keeps its enum
        /// default.
        /// </summary>
        public FilePickerEditorAttribute()
            : base("Silverdark.Editors.FilePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FilePickerEditor")
        {

        }

        /// <summary>
        /// Chains to the parameterless constructor for the editor names, then records the file
        /// type.
        /// </summary>
        public FilePickerEditorAttribute(FileType fileType)
            : this()
        { 
            this.FileType = fileType;
        }

        /// <summary>
        /// Turns FileType into the code under the "FileType" key; the target and member are
        /// ignored.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> editorData = new Dictionary<string, object>();

            // 0 - All, 1 - Image, 2 - Audio
            if(this.FileType == FileType.ImageType)
                editorData["FileType"]= 1;
            else if(this.FileType == FileType.AudioType)
                editorData["FileType"]= 2;
            else if(this.FileType==FileType.AllTypes)
                editorData["FileType"]=0;

            
            // Empty when FileType is none of the three handled values.
            return editorData;
        }
    }
}
