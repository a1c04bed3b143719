/*
 * Selects the file picker editor and tells it which files to offer through a numeric "FileType"
 * entry. target and member are ignored; only the FileType given to the constructor decides the
 * result.
 */
using System;
using System.Collections.Generic;

using TorveNor;
using TorveNor.Design.Properties;
using TorveNor.Utilities;

namespace TorveNor.Design.Properties.Attributes
{
	public class FilePickerEditorAttribute : PropertyEditorDataProviderAttribute
	{
		public FileType FileType { get; private set; }

        #region CONTSTANTS

        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.FilePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_TYPE_NAME = "FilePickerEditor";

        #endregion

        #region Constructors

        public FilePickerEditorAttribute()
            : base(EDITOR_TYPE_NAME, MVC_EDITOR_TYPE_NAME) { }

		public FilePickerEditorAttribute(FileType fileType) : this()
		{
			this.FileType = fileType;
		}
        #endregion

		public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			System.Collections.Generic.Dictionary<string, object> data = new System.Collections.Generic.Dictionary<string, object>();
			// The mapping is ImageType to 1, AudioType to 2 and AllTypes to 0; with any other
			// value no "FileType" key is added and an empty dictionary is returned.
			if (FileType == FileType.ImageType)
				data["FileType"] = 1;
			else if (FileType == FileType.AudioType)
				data["FileType"] = 2;
			else if (FileType == FileType.AllTypes)
				data["FileType"] = 0;
			return data;
		}
	}
}
