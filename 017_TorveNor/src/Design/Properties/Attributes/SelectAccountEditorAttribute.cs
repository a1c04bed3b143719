/*
 * Single-account picker attribute rooted at the "ACCOUNTS FOLDER" ID by default. It offers recent,
 * favorite and root folders, applies any filter names given, and is runtime-selectable for string
 * values.
 */
using System;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class SelectAccountEditorAttribute :
        EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
      
        private string rootFolderIdPropertyName;
        private string[] filterNames;

        public SelectAccountEditorAttribute()
            : this("ACCOUNTS FOLDER")
        {
        }

        public SelectAccountEditorAttribute(string rootFolderId, params string[] filterNames)
            : base(new string[] { typeof(Account).FullName }, rootFolderId, "Pick Account")
        {
            // Called with no filter names, params yields an empty array, not null, so FilterNames
            // returns an empty list.
            this.filterNames = filterNames;
        }

        protected override string[] FilterNames
        {
            get { return filterNames; }
        }

        protected override PickerFolders ShowFolders
        {
            get
            {
                return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root;
            }
        }

        public Type[] GetForTypes()
        {
            return new Type[] { typeof(string) };
        }
    }
}
