/*
 * Lets editor attributes be found and created by simple type name at run time. InitValues fills
 * the editors cache once from the public PropertyEditorAttribute subtypes returned by
 * TypeUtilities.FindAllPublicTypes. A subtype is kept when it implements
 * IRuntimeSelectablePropertyEditor or carries the marker attribute. CreateEditor fills that cache
 * and then instantiates a type from it. The validation helpers check an editor's GetForTypes list
 * against a target type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Properties
{
    //this is for editors that don't have publicly referenced classes, that means they also don't have
    //known editor names so they need to be dynamically discovered (this would be reflection backed based
    //on Editor types that implement IRuntimeSelectablePropertyEditor)
    
    public class RuntimeSelectablePropertyEditorAttribute : Attribute
    {
        /// <summary>
        /// Marker with no data; its presence on an editor type is enough for registration.
        /// </summary>
        public RuntimeSelectablePropertyEditorAttribute()
        {
        }
    }

    public static class RuntimeSelectablePropertyEditorHelper
    {
        internal static void InitValues()
        {
            // A filled cache skips the scan, but while it is still empty every call scans again.
            if (editors != null && editors.Count != 0)
                return;

            foreach (Type type in TypeUtilities.FindAllPublicTypes(typeof(PropertyEditorAttribute)))
            {
                if (typeof(IRuntimeSelectablePropertyEditor).IsAssignableFrom(type))
                {
                    // Keyed by Name without namespace, so a later type with the same simple name
                    // replaces an earlier one.
                    editors[type.Name] = type;
                }
                else if (type.GetCustomAttributes(typeof(RuntimeSelectablePropertyEditorAttribute), true).Length != 0)
                {
                    editors[type.Name] = type;
                }
            }
        }

        internal static UpdatableCache<Type> editors = new UpdatableCache<Type>();

        internal static PropertyEditorAttribute CreateEditor(string editorName)
        {
            InitValues();

            if (editorName != null && editors.ContainsKey(editorName))
            {
                // Needs a public parameterless constructor, otherwise Activator throws; an unknown
                // or null name returns null.
                return (PropertyEditorAttribute)Activator.CreateInstance(editors[editorName]);
            }

            return null;
        }

        /// <summary>
        /// Yields nothing when GetForTypes is null. Otherwise it yields one fatal issue if no
        /// listed type's FullName equals fullName; for example, the long-text editor checked
        /// against "System.Int32" yields one issue.
        /// </summary>
        public static IEnumerable<ValidationIssue> GetValidationIssues(this IRuntimeSelectablePropertyEditor editor, object source, string fullName)
        {
            Type[] types = editor.GetForTypes();
            if (types == null)
                yield break;

            if (types.All(t => t.FullName != fullName))
                yield return new ValidationIssue(source, "Editor cannot be used with this datatype", "Editor cannot be used with this datatype", BreakLevel.Fatal, "PropertyEditor");
        }

        internal static IEnumerable<ValidationIssue> GetValidationIssues(object source, PropertyEditorAttribute editorAttribute, DecisionsType targetType)
        {
            // Editors that are not runtime-selectable never produce issues here.
            IRuntimeSelectablePropertyEditor e = editorAttribute as IRuntimeSelectablePropertyEditor;
            if(e == null)
                return Array.Empty<ValidationIssue>();

            // QuameVex targets are checked by FullName and all others by Name, and that string is
            // compared against the editor's FullName list.
            string typeName = targetType is QuameVex ? (targetType as QuameVex).FullName : targetType.Name;


            return e.GetValidationIssues(source, typeName);
        }
    }
}
