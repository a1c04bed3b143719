/*
 * Lets a property be edited by picking a data type in an entity picker, while the value itself is
 * kept as the type's full-name string. Convert works in both directions. A name string is looked
 * up and returned as a DecisionsType, and a DecisionsType is turned back into its full name for
 * the current user. TypeOverride and GetForTypes both report string as the value type.
 */
using TorveNor.Design.DataStructure;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Properties
{
	[RuntimeSelectablePropertyEditor]
	public sealed class DataPairTypeListEditorAttribute : EntityPickerEditorAttribute, IRuntimeSelectablePropertyEditor
	{
		/// <summary>
		/// Null passes through as null, and any value that is neither a string nor a DecisionsType
		/// throws InvalidOperationException.
		/// </summary>
		public override object Convert(Type targetType, Object value)
		{
			if (value == null)
				return null;

			if (value is String)
			{
				DecisionsType type = DataStructureService.GetDecisionsTypeByFullName((String)value);
				// A name with no matching type throws instead of returning null, so a stale stored
				// name shows up as soon as it is converted.
				if (type == null)
					throw new Exception(string.Format("Decisions type '{0}' was not found.", value));
				return type;
			}

			if (value is DecisionsType)
				return DataStructureService.Instance.GetDecisionsTypeFullName(UserContextHolder.GetCurrent(), (Flow.Mapping.DecisionsType)value);

			throw new InvalidOperationException("Value should be either a String or a DecisionsType.");            
		}

		/// <summary>
		/// Folders: 'Data Structures folder'
		/// </summary>
		public DataPairTypeListEditorAttribute()
			: this("Pick Type")
		{
		}

		/// <summary>
		/// The base receives nine data-type class names, a folder caption, the given title, and the
		/// editor's type name and short name.
		/// </summary>
		public DataPairTypeListEditorAttribute(String title)
			: base(new String[] { "TorveNor.Design.DataStructure.NativeDataType", "TorveNor.Design.DataStructure.DefinedDataStructure","TorveNor.Design.DataStructure.SimpleDataStructure", "TorveNor.Design.DataStructure.FolderEntityDataStructure", "TorveNor.Design.DataStructure.FolderExtensionDataStructure", "TorveNor.Design.DataStructure.FlowExecutionExtensionDataStructure", "TorveNor.Design.DataStructure.EntityExtensionDataStructure", "TorveNor.Design.DataStructure.SimpleFlowStructure", "TorveNor.Design.DataStructure.EnumDataType" }, "DATA STRUCTURES FOLDER", title, "Silverdark.Editors.EntityPickerEditor,Silverdark.Editors, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "EntityPickerEditor")
		{
		}

		protected override PickerFolders ShowFolders
		{
			get { return PickerFolders.Recent | PickerFolders.Favorites | PickerFolders.Root | PickerFolders.All; }
		}

		/// <summary>
		/// Only the root starts expanded, even though ShowFolders also offers the recent, favorites
		/// and all folders.
		/// </summary>
		protected override PickerFolders ExpandFolders
		{
			get { return PickerFolders.Root; }
		}

		public override Type TypeOverride
		{
			get
			{
				return typeof (string);
			}
		}

		/// <summary>
		/// Returns a one-element array holding string, matching TypeOverride.
		/// </summary>
		public Type[] GetForTypes()
		{
			return new Type[]{typeof(string)};
		}
	}
}
