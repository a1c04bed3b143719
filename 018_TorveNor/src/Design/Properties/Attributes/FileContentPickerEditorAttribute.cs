/*
 * Attribute that selects the file content picker editor and passes it a numeric file-type code.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class FileContentPickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FileType FileType { get; private set; }

        /// <summary>
        /// Passes fixed desktop and MVC editor names to the base class; FileType stays at its enum
        /// default.
        /// </summary>
        public FileContentPickerEditorAttribute()
            :base("Silverdark.Editors.FileContentPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FileContentPickerEditor")
        {

        }

        public FileContentPickerEditorAttribute(FileType fileType) : this()
        { 
            this.FileType = fileType;
        }

        /// <summary>
        /// Maps the three known FileType values to their codes under the "FileType" key; the target
        /// and member are not used.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> editorData = new Dictionary<string, object>();

            // 0 - All, 1 - Image, 2 - Audio
            if(this.FileType == FileType.ImageType)
                editorData["FileType"] = 1;
            else if(this.FileType == FileType.AudioType)
                editorData["FileType"] = 2;
            else if(this.FileType == FileType.AllTypes)
                editorData["FileType"] = 0;

            
            // Any other FileType value leaves the dictionary empty.
            return editorData;
        }
    }
}
