/*
 * Extends the entity picker attribute to pick several entities. The constructor passes types,
 * folder, title, folder visibility, actions and both editor names to the base and keeps only the
 * array editor type itself. GetEditorData adds that type to the editor data the base produces.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Design.Properties.Attributes
{
    public class MultiEntityPickerEditorAttribute : EntityPickerEditorAttribute
    {
        #region Constants

		private const string ARRAY_EDITOR_TYPE_KEY = "ArrayEditorType";

        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.MultiEntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "MultiEntityPickerEditor";

		#endregion

		#region Fields

		private ArrayEditorType editorType;

		#endregion

		#region Constructors

		public MultiEntityPickerEditorAttribute(EntityTypeInfo[] types, string rootFolderID, string title, ArrayEditorType arrayEditorType = ArrayEditorType.Links, PickerFolders showFolders = PickerFolders.DefaultShow, PickerActions actions = PickerActions.Default, string editorClassName = "Silverdark.Editors.MultiEntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", string mvcEditorClassName = "MultiEntityPickerEditor")
            : base(types, rootFolderID, title, showFolders, actions, editorClassName, mvcEditorClassName)
		{
			this.editorType = arrayEditorType;
		}

		#endregion

		#region Methods

		/// <see cref="PropertySelectionInfo.GetEditorData"/>
		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			// The base result is copied into a new dictionary first, so adding the key leaves the
			// dictionary the base returned untouched.
			Dictionary<string, object> editorData = new Dictionary<string, object>(base.GetEditorData(target, member));

			// The indexer overwrites any ArrayEditorType entry the base already set, so this
			// class's value wins. The constructor default is ArrayEditorType.Links.
			editorData[ARRAY_EDITOR_TYPE_KEY] = this.editorType;

			return editorData;
		}

		#endregion
	}
}
