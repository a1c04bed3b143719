/*
 * Type picker built on the entity picker that offers every entry in Constants.ALL_PICKABLE_TYPES
 * and stores the choice as a string, as TypeOverride and GetForTypes report. The constructors
 * narrow the list by setting FilterNames, either from a TypePick choice or from explicit filter
 * types. GetEditorData adds the user-defined type folders for the editor.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.SearchFilters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties.Attributes
{
    public class TypePickerEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
    {
        public TypePickerEditorAttribute(TypePick typePick = TypePick.All)
            :base(Constants.ALL_PICKABLE_TYPES, null, "Pick Type", "Silverdark.Editors.DecisionsTypePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TypePickerEditor", true, false, true)
        {
            // TypePick.All, the default, and any value without a case leave FilterNames as the
            // base constructor set it.
            switch (typePick)
            {
                case TypePick.ORMEntity:
                    FilterNames = new string[] { typeof(BaseORMEntityTypesFilter).FullName };
                    break;
                case TypePick.FolderEntity:
                    FilterNames = new string[] { typeof(AbstractEntityTypesFilter).FullName };
                    break;
                case TypePick.EntityExtension:
                    FilterNames = new string[] { typeof(AbstractEntityExtensionTypesFilter).FullName };
                    break;
                case TypePick.Enum:
                    FilterNames = new string[] { typeof(EnumTypesFilter).FullName };
                    break;
            }
        }

        public TypePickerEditorAttribute(params Type[] filters)
            : this(TypePick.All)
        {
            // Runs after the TypePick.All constructor and replaces its FilterNames with the full
            // names of the given types.
            this.FilterNames = filters.Select(f => f.FullName).ToArray();
        }
        

        protected override PickerFolders ShowFolders { get { return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Current | PickerFolders.All; } }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            // Copies the base result, so the added keys do not touch the dictionary the base
            // returned.
            Dictionary<string, object> data = new Dictionary<string, object>(base.GetEditorData(target, member));
            // Entries are sorted by display label, and each pair holds the type's full name as
            // Name and its label as OutputValue, so "Case Entity" comes before "Database
            // Structures".
            data["userDefinedTypeFolders"] = Constants.USER_DEFINED_TYPES_PICKER_INFO.OrderBy(p => p.Value).Select(p => new DataPair() { Name = p.Key, OutputValue = p.Value }).ToArray();
            data["isOnClient"] = false;
            return data;
        }

		/// <summary>
		/// new hides the inherited method for calls through a base-class reference, but the class
		/// re-lists IRuntimeSelectablePropertyEditor, so calls through that interface reach this
		/// one.
		/// </summary>
		public new Type[] GetForTypes()
		{
			return new Type[] { typeof(string) };
		}

		public override Type TypeOverride
		{
			get
			{
				return typeof(string);
			}
		}
	}
}
