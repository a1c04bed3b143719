/*
 * Multi-account picker attribute whose constructors all end in the five-argument one, which fixes
 * the entity type to Account and sets the account picker editor names. A caller gives either a
 * root folder ID directly, or a null ID plus a name exposed through RootFolderIdPropertyName. The
 * caller can also choose the title, array editor type, folder set, actions and filters.
 */
using System;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectAccountsEditorAttribute : MultiEntityPickerEditorAttribute
    {
		#region Constants

		private const string EDITOR_TYPE_NAME = "Silverdark.Editors.AccountsPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
		private const string MVC_EDITOR_TYPE_NAME = "AccountsPickerEditor";

		#endregion

		#region Fields

        private string rootFolderIdPropertyName;

		private string[] filterNames;

		protected override string RootFolderIdPropertyName
		{
			get { return this.rootFolderIdPropertyName; }
		}

		protected override string[] FilterNames
		{
			get { return this.filterNames; }
		}

		#endregion

		#region Constructors

		public SelectAccountsEditorAttribute()
			: this("ACCOUNTS FOLDER")
		{
		}

        public SelectAccountsEditorAttribute(ArrayEditorType arrayEditorType)
            : this("ACCOUNTS FOLDER", "Pick Account", arrayEditorType, PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root, PickerActions.Default)
        {
        }

		/// <summary>
		/// Passes a null root folder ID to the base and exposes its first argument through
		/// RootFolderIdPropertyName instead. Filters default to null, so FilterNames is null unless
		/// filters are given.
		/// </summary>
		public SelectAccountsEditorAttribute(string rootFolderIdPropertyName, string title, string[] filters = null)
			: this(null, title, ArrayEditorType.Links, PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root, PickerActions.Default)
		{
            this.rootFolderIdPropertyName = rootFolderIdPropertyName;
            this.filterNames = filters;
		}

		/// <summary>
		/// A single string argument resolves here, because the property-name overload also needs a
		/// title.
		/// </summary>
		public SelectAccountsEditorAttribute(string rootFolderId)
			: this(rootFolderId, "Pick Account", ArrayEditorType.Links, PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root, PickerActions.Default)
		{
		}

		/// <summary>
		/// All other overloads chain here with the recent, favorite and root folder set unless they
		/// supply their own.
		/// </summary>
		public SelectAccountsEditorAttribute(string rootFolderId, string title, ArrayEditorType editorType, PickerFolders showFolders, PickerActions actions)
            : base(new EntityTypeInfo[] { new EntityTypeInfo() { EntityTypeName = typeof(Account).FullName } }, rootFolderId, title, editorType, showFolders, actions, SelectAccountsEditorAttribute.EDITOR_TYPE_NAME, SelectAccountsEditorAttribute.MVC_EDITOR_TYPE_NAME)
		{
		}

		#endregion
    }
}
