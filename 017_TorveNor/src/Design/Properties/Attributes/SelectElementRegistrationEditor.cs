/*
 * Property-editor attribute that adds the allowed element types to the picker data produced by its
 * base. With the first constructor the types come from a fixed list. With the second, they come
 * from an ElementType[] property read off the edited object each time GetEditorData runs, so they
 * can follow that object's state.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties.Attributes
{
    public class SelectElementRegistrationEditor : EntityPickerEditorAttribute
    {
        protected const string ELEMENT_TYPE = "ElementTypeInfo";
        String elementTypesPropertyName = null;
        List<ElementType> elementtypeInfo = new List<ElementType>();

        public SelectElementRegistrationEditor(Type[] types, ElementType[] elementTypes, String rootFolderID, String title)
            : base(types, rootFolderID, title, true, true, true)
        {
            // Null or empty input leaves the list empty, so the editor receives an empty array.
            if (elementTypes != null && elementTypes.Length > 0)
            {
                elementtypeInfo.AddRange(elementTypes);
            }
        }

        public SelectElementRegistrationEditor(Type[] types, String elementTypesPropertyName, String rootFolderID, String title)
            : base(types, rootFolderID, title, true, true, true)
        {
            this.elementTypesPropertyName = elementTypesPropertyName;
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> result = base.GetEditorData(target, member);

            // A whitespace-only property name passes this check, but GetElementTypesFromProperty
            // then returns an empty array for it.
            if (!String.IsNullOrEmpty(this.elementTypesPropertyName))
                result[ELEMENT_TYPE] = GetElementTypesFromProperty(target);
            else
                result[ELEMENT_TYPE] = elementtypeInfo.ToArray();

            return result;
        }

        private ElementType[] GetElementTypesFromProperty(object target)
        {
            ElementType[] result = new ElementType[0];
            if (!String.IsNullOrWhiteSpace(this.elementTypesPropertyName))
            {
                // Searches public and non-public instance properties for one whose name exactly
                // equals the configured name.
                MemberInfo[] members = target.GetType().FindMembers(MemberTypes.Property,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                    (MemberInfo m, object c) => (m.Name == (string) c) && (m is PropertyInfo),
                    elementTypesPropertyName);
                // If no property matches, an empty array is returned. If the property is found but
                // its value is null or not an ElementType[], the method throws.
                if (members.Length > 0)
                {
                    PropertyInfo propertyInfo = (PropertyInfo) members[0];
                    result = propertyInfo.GetValue(target, null) as ElementType[];
                    if (result == null)
                        throw new System.Exception("The provided property is not an array of ElementType");
                }
            }
            return result;
        }
    }
}
