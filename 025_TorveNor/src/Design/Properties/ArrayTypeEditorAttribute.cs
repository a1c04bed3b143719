/*
 * Configures the array editor, "default:array" unless another editor name is given, and builds its
 * editor data: the add, delete, edit and move flags, the sort order, the element type name, the
 * object selection option and the labels of known-type attributes on the member. The flag
 * constructors chain down to the editor-and-view constructor, which sets the sort order.
 * GetEditorData fills objectSelection lazily on the attribute instance, so the value persists
 * across later calls.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Attribute suggesting using the default array editor
    /// </summary>
    public class ArrayTypeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        #region setup
        /// <summary>
        /// Static, so every instance shares it for errors logged in GetEditorData.
        /// </summary>
        private static Log log = new Log(typeof(ArrayTypeEditorAttribute));

        /// <summary>
        /// Null means no constructor chose an option; it is filled on the first GetEditorData call
        /// with a known member type.
        /// </summary>
        private ObjectSelectionOptions? objectSelection;

        /// <summary>
        /// Ignores both arguments and always picks Define.
        /// </summary>
        private void SetupObjectSelection(object target, MemberInformation member)
        {
            objectSelection = ObjectSelectionOptions.Define;
        }
              

        public ArrayTypeEditorAttribute()
            : base( "default:array")
        {
        }

        public ArrayTypeEditorAttribute(double height)
            : base( "default:array", height)
        {
        }

        public ArrayTypeEditorAttribute(ObjectSelectionOptions objectSelection)
            : this()
        {
            this.objectSelection = objectSelection;
        }

        public ArrayTypeEditorAttribute(ArraySortOrder sortOrder)
            : this()
        {
            this.howSort = sortOrder;
        }
        #endregion

        #region new constructors
        private bool disableAdd = false;
        private bool disableDelete = false;
        private bool disableEdit = false;
        private bool disableMoveUpDown = false;
        public ArrayTypeEditorAttribute( string editorTypeName )
            : base(editorTypeName)
        {

        }

        public ArrayTypeEditorAttribute(string editorTypeName, string mvcViewName, double height)
            : base(editorTypeName, mvcViewName, height)
        {
        }

        public ArrayTypeEditorAttribute(string editorTypeName, string mvcViewName, ArraySortOrder sortOrder = ArraySortOrder.Ascending)
            : base(editorTypeName, mvcViewName)
        {
            this.howSort = sortOrder;
        }

        /// <summary>
        /// Uses "default:array" as both the editor type name and the view name.
        /// </summary>
        public ArrayTypeEditorAttribute(bool disableAdd, bool disableDelete, bool disableEdit, bool disableMoveUpDown, ArraySortOrder sortOrder = ArraySortOrder.Ascending)
            : this("default:array", "default:array", disableAdd, disableDelete, disableEdit, disableMoveUpDown, sortOrder)
        {
        }

        /// <summary>
        /// The chained constructor already sets howSort, so the reassignment below stores the same
        /// value.
        /// </summary>
        public ArrayTypeEditorAttribute(string editorTypeName, string mvcViewName, bool disableAdd, bool disableDelete, bool disableEdit, bool disableMoveUpDown, ArraySortOrder sortOrder = ArraySortOrder.Ascending)
            : this(editorTypeName, mvcViewName, sortOrder)
        {
            this.disableAdd = disableAdd;
            this.disableDelete = disableDelete;
            this.disableEdit = disableEdit;
            this.disableMoveUpDown = disableMoveUpDown;
            this.howSort = sortOrder;
        }


        #endregion


        /// <summary>
        /// Protected and defaulting to Ascending, so constructors that take no sort order keep
        /// ascending.
        /// </summary>
        protected ArraySortOrder howSort = ArraySortOrder.Ascending;

        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            var data = new Dictionary<string, object>();
            data["DisableAdd"] = disableAdd;
            data["DisableDelete"] = disableDelete;
            data["DisableEdit"] = disableEdit;
            data["DisableMoveUpDown"] = disableMoveUpDown;
            data["SortOrder"] = howSort;
            try
            {
                // TypeName and the lazy selection setup only happen when the member and its type
                // are known.
                if (member != null && member.MemberType != null)
                {
                    // For int[] this yields "System.Int32"; if ToNativeType returns null the chain
                    // gives null, while a non-array type makes GetElementType null and the
                    // FullName access throws, which the catch logs, leaving TypeName unset.
                    data["TypeName"] = member.MemberType.ToNativeType()?.GetElementType().FullName;
                    // Runs only when no constructor supplied an option.
                    if (!objectSelection.HasValue) SetupObjectSelection(target, member);
                }
            }
            catch (Exception e)
            {
                log.Error(e);
            }

            // Falls back to Define when member was null or an exception came before the setup ran.
            data["ObjectSelectionOptions"] = objectSelection ?? ObjectSelectionOptions.Define;

            if (member != null && member.RawMember!=null)
            {
                // Reads known-type attributes including inherited ones; the key is added only when
                // at least one exists.
                var knownTypesAttributes = member.RawMember.GetCustomAttributes(typeof(PropertyGridKnownTypeAttribute),true).OfType<PropertyGridKnownTypeAttribute>().ToArray();
                if (knownTypesAttributes.Length > 0)
                {
                    data["KnownTypes"] = knownTypesAttributes.Select(a => a.Label).ToArray();
                }
            }

            return data;
        }
    }
}
