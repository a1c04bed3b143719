/*
 * Fills a dropdown with the full names of the non-abstract types that
 * TypeUtilities.FindAllPublicTypes returns for a given type. When no type is given,
 * AbstractFolderEntity is used.
 */
using System;
using System.Collections.Generic;
using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Properties
{
	public class TypeListEditor : SelectStringEditorAttribute
	{
		string selectionTypeName;
		
		public TypeListEditor(Type type)
            : base(new string[0], SelectStringEditorType.DropdownList, false)
		{
			// Only the full name is stored. GetValues resolves it again on each call and throws
			// LoggedException if the type cannot be found.
			selectionTypeName = type.FullName;
		}

		protected override string[] GetValues(object target, MemberInformation member)
		{
			List<string> resultList = new List<string>();

			Type[] foundTypes;
			if (selectionTypeName != null)
			{
				Type givenType = TypeUtilities.FindTypeByFullName(selectionTypeName, true);
				if (givenType == null)
					throw new LoggedException("could not find type " + selectionTypeName);
				foundTypes = TypeUtilities.FindAllPublicTypes(givenType);
			}
			else
			{
				foundTypes = TypeUtilities.FindAllPublicTypes(typeof(AbstractFolderEntity));
			}

			for (int j = 0; j < foundTypes.Length; j++)
			{
				Type nextType = foundTypes[j];
				if (!nextType.IsAbstract)
					resultList.Add(nextType.FullName);
			}

			// The names keep the order FindAllPublicTypes returned, with no sort applied.
			return resultList.ToArray();
		}

		public TypeListEditor() : base(new string[0], SelectStringEditorType.DropdownList, false) { }
	}
}
