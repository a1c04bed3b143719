/*
 * Lets a designer pick a type and stores the choice as a type full name string. Constructors
 * narrow the picker with filter type names, taken either from a TypePick value or from explicit
 * filter types. Convert turns a picked DecisionsType into its full name through the data structure
 * service. GetEditorData adds the user-defined type folders to the base editor data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.SearchFilters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;

namespace TorveNor.Design.Properties.Attributes
{
	public class TypePickerEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
	{
		/// <summary>
		/// A string passes through as an already stored name, and a DecisionsType is resolved with
		/// the current user context. Any other non-null value throws.
		/// </summary>
		public override object Convert(Type targetType, object value)
		{
			string typeFullName = value as string;
			if (value == null)
			{
				return null;
			}
			if (typeFullName != null)
			{
				return typeFullName;
			}

			DecisionsType type = value as DecisionsType;
			if (type != null)
			{
				return DataStructureService.Instance.GetDecisionsTypeFullName(UserContextHolder.GetCurrent(), type);
			}

			throw new InvalidOperationException("Value should be either a String or a DecisionsType.");
		}

		public TypePickerEditorAttribute()
			: this(TypePick.All)
		{ }

		public TypePickerEditorAttribute(TypePick typePick = TypePick.All)
			: base(Constants.ALL_PICKABLE_TYPES, null, "Pick Type", "Silverdark.Editors.DecisionsTypePickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "TypePickerEditor")
		{
			// TypePick.All and any unlisted value return without touching FilterNames, which keeps
			// whatever the base constructor set.
			switch (typePick)
			{
				default:
					return;
				case TypePick.ORMEntity:
					FilterNames = new[] { typeof(BaseORMEntityTypesFilter).FullName };
					return;
				case TypePick.FolderEntity:
					FilterNames = new[] { typeof(AbstractEntityTypesFilter).FullName };
					return;
				case TypePick.EntityExtension:
					FilterNames = new[] { typeof(AbstractEntityExtensionTypesFilter).FullName };
					return;
				case TypePick.Enum:
					FilterNames = new[] { typeof(EnumTypesFilter).FullName };
					return;
			}
		}

		public TypePickerEditorAttribute(params Type[] filters)
			: this()
		{
			// This runs after the parameterless chain, so these full names replace any filters set
			// there.
			FilterNames = filters.Select(f => f.FullName).ToArray();
		}

		protected override PickerFolders ShowFolders
		{
			get
			{
				return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Current | PickerFolders.All;
			}
		}

		public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			// Copies the base data, then the initializer adds or overwrites the two keys. Folders
			// are sorted by their value and sent as DataPairs that carry the key as Name and the
			// value as OutputValue.
			return new Dictionary<string, object>(base.GetEditorData(target, member))
			{
				["userDefinedTypeFolders"] = Constants.USER_DEFINED_TYPES_PICKER_INFO.OrderBy(p => p.Value).Select(p => new DataPair { Name = p.Key, OutputValue = p.Value }).ToArray(),
				["isOnClient"] = false
			};
		}

		public Type[] GetForTypes()
		{
			return new[] { typeof(string) };
		}

		public override Type TypeOverride => typeof(string);
	}
}
