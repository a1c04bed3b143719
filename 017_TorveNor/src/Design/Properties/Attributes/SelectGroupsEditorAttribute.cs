/*
 * Multi-group picker attribute whose constructors all end in the five-argument one, which fixes
 * the entity type to Group and sets the group picker editor names. The defaults are the "GROUPS
 * FOLDER" root ID, the title "Pick Group", ArrayEditorType.Links, and recent, favorite and root
 * folders.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectGroupsEditorAttribute : MultiEntityPickerEditorAttribute
    {
        #region Constants

        private const string EDITOR_TYPE_NAME = "Silverdark.Editors.GroupsPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
        private const string MVC_EDITOR_TYPE_NAME = "GroupsPickerEditor";

        #endregion

        #region Constructors

        public SelectGroupsEditorAttribute()
            : this("GROUPS FOLDER")
        {
        }

        /// <summary>
        /// Keeps every default except the array editor type, so the value passed changes only the
        /// ArrayEditorType entry that the base adds to editor data.
        /// </summary>
        public SelectGroupsEditorAttribute(ArrayEditorType arrayEditorType)
            : this("GROUPS FOLDER", "Pick Group", arrayEditorType, PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root, PickerActions.Default)
        {
        }

        public SelectGroupsEditorAttribute(string rootFolderId)
            : this(rootFolderId, "Pick Group", ArrayEditorType.Links, PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root, PickerActions.Default)
        {
        }

        public SelectGroupsEditorAttribute(string rootFolderId, string title, ArrayEditorType arrayEditorType, PickerFolders showFolders, PickerActions actions)
            : base(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeof(Group).FullName } }, rootFolderId, title, arrayEditorType, showFolders, actions, SelectGroupsEditorAttribute.EDITOR_TYPE_NAME, SelectGroupsEditorAttribute.MVC_EDITOR_TYPE_NAME)
        {
        }

        #endregion

    }
}
