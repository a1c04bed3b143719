/*
 * Entity picker for several entities at once. By default it uses the multi-entity editor names and
 * an ArrayEditorType of Links. GetEditorData passes the base data through and adds the array
 * editor type under "ArrayEditorType" as the enum value itself.
 */
using TorveNor.ServiceLayer.Services.Contract;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.Properties.Attributes
{
    public class MultiEntityPickerEditorAttribute : EntityPickerEditorAttribute
    {
        private const string ARRAY_EDITOR_TYPE_KEY = "ArrayEditorType";
        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.MultiEntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_TYPE_NAME = "MultiEntityPickerEditor";

        private ArrayEditorType editorType;

        public MultiEntityPickerEditorAttribute(EntityTypeInfo[] types, string rootFolderID, string title, 
            ArrayEditorType arrayEditorType = ArrayEditorType.Links,
            PickerFolders showFolders = PickerFolders.DefaultShow, PickerActions actions = PickerActions.Default,
            string editorClassName = EDITOR_TYPE_NAME, string mvcEditorClassName = MVC_EDITOR_TYPE_NAME) 
            : base(types, rootFolderID, title, showFolders, actions, editorClassName, mvcEditorClassName)
        {
            this.editorType = arrayEditorType;
        }

        public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Copies the base result into a fresh dictionary first, so the dictionary the base
            // returned is not modified. An existing ArrayEditorType key is overwritten.
            var data = new System.Collections.Generic.Dictionary<string, object>(base.GetEditorData(target, member));
            data[ARRAY_EDITOR_TYPE_KEY] = editorType;
            return data;
        }
    }
}
