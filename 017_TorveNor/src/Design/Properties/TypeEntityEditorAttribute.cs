/*
 * Fills a dropdown with the sorted names of entities of one type, fetched for the current user.
 * When a folder ID property name is given, the entities come from that folder, whose ID is read
 * from the target. Otherwise all entities of the type are listed.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


namespace TorveNor.Design.Properties
{
	public class TypeEntityEditorAttribute : SelectStringEditorAttribute
	{
		Type selectionType;
		string folderIDPropertyName;
		bool isSort;

		protected override string[] GetValues(object target, MemberInformation member)
		{
			List<string> resultList = new List<string>();
			Data.ORMapper.IORMEntity[] entities;
			if (folderIDPropertyName != null)
			{
				// The target must declare a property, public or not, with that name, and it must
				// hold a string folder ID.
				PropertyInfo propertyInfo = (PropertyInfo)(target.GetType().FindMembers(MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, delegate(MemberInfo m, object c) { return m.Name == (string)c && m is PropertyInfo; }, folderIDPropertyName)[0]);
				object val = propertyInfo.GetValue(target, null);
				string folderID = (string)val;
				var folder = ServiceLayer.Services.Folder.FolderService.Instance.GetByID(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), folderID);

				entities = folder.GetFolderEntities(selectionType);
			}
			else
			{
				entities = ServiceLayer.Services.Folder.FolderService.Instance.GetTypeEntities(ServiceLayer.Utilities.UserContextHolder.GetCurrent()
					, selectionType.AssemblyQualifiedName);
			}
			
			// Only AbstractEntity instances contribute a name. The list is then sorted with the
			// default string comparer.
			for	(int j = 0; j < entities.Length; j++)
				if (entities[j] is ServiceLayer.AbstractEntity)
				{
					ServiceLayer.AbstractEntity entity = (ServiceLayer.AbstractEntity)entities[j];
					resultList.Add(entity.EntityName);
				}

			var result = resultList.ToArray();
			Array.Sort(result);

			return result;
		}

		/// <summary>
		/// Starts with an empty value list; GetValues supplies the real options.
		/// </summary>
		public TypeEntityEditorAttribute(Type type)
            : base(new string[0], SelectStringEditorType.DropdownList, false)
		{
			selectionType = type;
		}

		public TypeEntityEditorAttribute(Type type, string folderIDPropertyName)
            :this(type)
		{
			this.folderIDPropertyName = folderIDPropertyName;
		}
	}
}
