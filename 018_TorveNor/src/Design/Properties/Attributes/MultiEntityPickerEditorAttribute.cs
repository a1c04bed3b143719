/*
 * Entity picker that adds an ArrayEditorType setting to the editor data. The editor type names
 * default to the multi-entity picker but can be overridden through the constructor.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties.Attributes
{
    public class MultiEntityPickerEditorAttribute : EntityPickerEditorAttribute
    {
        private const string ARRAY_EDITOR_TYPE_KEY = "ArrayEditorType";

        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.MultiEntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "MultiEntityPickerEditor";
        
		/// <summary>
		/// Sent to the editor under ARRAY_EDITOR_TYPE_KEY; it defaults to ArrayEditorType.Links.
		/// </summary>
		private ArrayEditorType editorType;
        public MultiEntityPickerEditorAttribute
            (EntityTypeInfo[] types, string rootFolderID, string title,
            ArrayEditorType arrayEditorType = ArrayEditorType.Links,
            PickerFolders showFolders = PickerFolders.DefaultShow,
            PickerActions actions = PickerActions.Default,
            string editorClassName = EDITOR_TYPE_NAME,
            string mvcEditorClassName = MVC_EDITOR_TYPE_NAME) : 
               base(types, rootFolderID, title, showFolders, actions, editorClassName, mvcEditorClassName)
        {
			editorType = arrayEditorType;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Copies the base entries into a new dictionary before adding the key, so the
            // dictionary returned by the base is left unchanged. An existing ArrayEditorType entry
            // is overwritten.
            Dictionary<string, object> data = new Dictionary<string, object>(base.GetEditorData(target, member));
            data[ARRAY_EDITOR_TYPE_KEY] = editorType;
            return data;
        }

    }
}
