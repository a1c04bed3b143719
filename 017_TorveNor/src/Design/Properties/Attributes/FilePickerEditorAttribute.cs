/*
 * Selects a file picker editor for a property and hands it the chosen file type as an integer
 * under the "FileType" key.
 */
using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties.Attributes
{
    public class FilePickerEditorAttribute : PropertyEditorDataProviderAttribute
    {
        public FileType FileType
        {
            get;
            private set;
        }

        public FilePickerEditorAttribute() : base(
            "Silverdark.Editors.FilePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FilePickerEditor")
        { }

        public FilePickerEditorAttribute(FileType fileType) : this()
        {
            this.FileType = fileType;
        }

        /// <summary>
        /// Only ImageType, AudioType and Unspecified produce an entry; any other value yields an
        /// empty dictionary. The parameterless constructor leaves FileType at the enum's zero
        /// value, which gets an entry only if it equals one of those three.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> editorData = new Dictionary<string, object>();

            if (this.FileType == FileType.ImageType)
            {
                editorData["FileType"] = (int)FileType.ImageType;
            }
            else if (this.FileType == FileType.AudioType)
            {
                editorData["FileType"] = (int)FileType.AudioType;
            }
            else if (this.FileType == FileType.Unspecified)
            {
                editorData["FileType"] = (int)FileType.Unspecified;
            }

            return editorData;
        }
    }
}
