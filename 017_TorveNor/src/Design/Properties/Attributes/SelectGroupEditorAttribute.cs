/*
 * Single-group picker attribute rooted at the "GROUPS FOLDER" ID and titled "Pick Group". It
 * offers recent, favorite and root folders and is runtime-selectable for string values.
 */
using System;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Design.Properties.Attributes
{
    [RuntimeSelectablePropertyEditor]
    public class SelectGroupEditorAttribute :
        EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        public SelectGroupEditorAttribute()
            : base(new String[]{ typeof(Group).FullName }, "GROUPS FOLDER", "Pick Group")
        {
           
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
