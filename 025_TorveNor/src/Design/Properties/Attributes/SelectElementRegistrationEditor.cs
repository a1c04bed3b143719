/*
 * Extends an entity-picker editor attribute with a list of element types, fixed at construction,
 * and adds that list as an array under a constant key to the editor data the base class builds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities.Reflection;

namespace TorveNor.Design.Properties.Attributes
{
    public enum GetElementRegistrationFrom
    {
        SharedDesignerOnly,
        AnyFolder
    }

    public class SelectElementRegistrationEditor : EntityPickerEditorAttribute
    {
        protected const string ELEMENT_TYPE = "ElementTypeInfo";
        
        private List<ElementType> elementtypeInfo = new List<ElementType>();
        
        public SelectElementRegistrationEditor(Type[] types, ElementType[] elementTypes, string rootFolderID, string title)
            :base(types, rootFolderID, title, true, true, true)
        {
            // A null or empty array leaves the list empty, so editor data then carries an empty
            // array.
            if (elementTypes != null && elementTypes.Length > 0)
            {
                this.elementtypeInfo.AddRange(elementTypes);
            }
        }

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string, object> data = base.GetEditorData(target, member);
            // The indexer overwrites any value the base already stored under this key, and ToArray
            // hands out a copy of the list.
            data[SelectElementRegistrationEditor.ELEMENT_TYPE] = elementtypeInfo.ToArray();
            return data;
        }
    }
}
