using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute used to specify the editor is in fact an editor for a collection with add/remove/edit buttons.
	/// </summary>
	public class ArrayTypeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// One logger is shared by every instance of this attribute, because the field is static.
        /// </summary>
        private static Log log = new Log(typeof(ArrayTypeEditorAttribute));

        /// <summary>
        /// Null means no selection mode was given to the constructor, so GetEditorData fills it in
        /// on first use.
        /// </summary>
        private ObjectSelectionOptions? objectSelection;
        /// <summary>
        /// This is called only while objectSelection has no value. Whatever the target or member,
        /// the mode becomes Define.
        /// </summary>
        private void SetupObjectSelection(object target, MemberInformation member)
        {
	        objectSelection = ObjectSelectionOptions.Define;
        }

        /// <summary>
        /// All buttons are enabled and the sort is ascending unless a constructor overrides them.
        /// </summary>
        private bool disableAdd = false, disableDelete = false, disableEdit = false, disableMoveUpDown = false;
		private ArraySortOrder howSort = ArraySortOrder.Ascending;
		/// <summary>
		/// Creates a new array-type editor with the default editors/types.
		/// </summary>
		public ArrayTypeEditorAttribute() : base("default:array") { }
        public ArrayTypeEditorAttribute(double height) : base("default:array", height) { }
		/// <summary>
		/// Creates a new array-type editor with the default editors/types but allows specification
		/// of the action used when the user selects multiple objects for editing.
		/// </summary>
		/// <param name="objectSelection">The object selection.</param>
		public ArrayTypeEditorAttribute(ObjectSelectionOptions objectSelection) : this()
		{
			this.objectSelection = objectSelection;
		}
		/// <summary>
		/// Creates a new array-type editor with the default editors/types but allows specification
		/// of the sort order for the array's items.
		/// </summary>
		/// <param name="sortOrder">The sort order.</param>
		public ArrayTypeEditorAttribute(ArraySortOrder sortOrder) : this()
		{
			this.howSort = sortOrder;
		}
		/// <summary>
		/// Creates a new array-type editor with a custom editor/type.
		/// </summary>
		/// <param name="editorTypeName">The full name of the editor to load.</param>
		public ArrayTypeEditorAttribute(string editorTypeName) : base(editorTypeName) { }
		/// <summary>
		/// Creates a new array-type editor where the type of the property
		/// is "any type". The editor is a custom editor and the data can
		/// optionally be an array.
		/// </summary>
		/// <param name="editorTypeName">The full name of the editor to load.</param>
		/// <param name="mvcViewName">The name of the view to use to show the editor.</param>
		public ArrayTypeEditorAttribute(string editorTypeName, string mvcViewName, double height)
			: base(editorTypeName, mvcViewName, height) { }
		/// <summary>
		/// Creates a new array-type editor with a custom editor/type with a specified sort order.
		/// </summary>
		/// <param name="editorTypeName">The full name of the editor to load.</param>
		/// <param name="mvcViewName">The name of the view to use to show the editor.</param>
		public ArrayTypeEditorAttribute(string editorTypeName, string mvcViewName, ArraySortOrder sortOrder = ArraySortOrder.Ascending)
			: base(editorTypeName, mvcViewName)
		{
			this.howSort = sortOrder;
		}
		/// <summary>
		/// Creates a new array-type editor with the default editor/types and specified options
		/// for the editing buttons.
		/// </summary>
		/// <param name="disableAdd">Whether or not to disable the add button.</param>
		/// <param name="disableDelete">Whether or not to disable the delete button.</param>
		/// <param name="disableEdit">Whether or not to disable the edit button.</param>
		/// <param name="disableMoveUpDown">Whether or not to disable the move up and move down buttons.</param>
		public ArrayTypeEditorAttribute(bool disableAdd, bool disableDelete, bool disableEdit, bool disableMoveUpDown, ArraySortOrder sortOrder = ArraySortOrder.Ascending)
			: this("default:array", "default:array", disableAdd, disableDelete, disableEdit, disableMoveUpDown, sortOrder) { }
		/// <summary>
		/// Creates a new array-type editor with a custom editor/type and specified options
		/// for the editing buttons.
		/// </summary>
		/// <param name="editorTypeName">The full name of the editor to load.</param>
		/// <param name="mvcViewName">The name of the view to use to show the editor.</param>
		/// <param name="disableAdd">Whether or not to disable the add button.</param>
		/// <param name="disableDelete">Whether or not to disable the delete button.</param>
		/// <param name="disableEdit">Whether or not to disable the edit button.</param>
		/// <param name="disableMoveUpDown">Whether or not to disable the move up and move down buttons.</param>
		public ArrayTypeEditorAttribute(string editorTypeName, string mvcViewName, bool disableAdd, bool disableDelete, bool disableEdit, bool disableMoveUpDown, ArraySortOrder sortOrder = ArraySortOrder.Ascending)
			: this(editorTypeName, mvcViewName, ArraySortOrder.Ascending)
		{
			this.disableAdd = disableAdd;
			this.disableDelete = disableDelete;
			this.disableEdit = disableEdit;
			this.disableMoveUpDown = disableMoveUpDown;
			// This assignment runs after the chained constructor, so the caller's sort order wins
			// over the Ascending passed above.
			this.howSort = sortOrder;
		}

        /// <summary>
        /// Builds the key/value bag the array editor reads. The button flags and the sort order are
        /// always present. TypeName and KnownTypes are added only when the member gives enough
        /// information.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
			Dictionary<string, object> result = new Dictionary<string, object>();
			result["DisableAdd"] = disableAdd;
			result["DisableDelete"] = disableDelete;
			result["DisableEdit"] = disableEdit;
			result["DisableMoveUpDown"] = disableMoveUpDown;
			result["SortOrder"] = howSort;

            // A failure to resolve the element type is logged, not thrown. The dictionary is still
            // returned, without TypeName.
            try
            {
	            if (member != null && member.MemberType != null)
	            {
		            // This uses the element type of the member's native type. For a string[]
		            // property that gives "System.String". For a type with no element type,
		            // GetElementType returns null, so FullName throws and the exception is logged
		            // below.
		            result["TypeName"] = (member.MemberType.ToNativeType().GetElementType()).FullName;
		            if (!objectSelection.HasValue)
		            {
			            SetupObjectSelection(target, member);
		            }
	            }
            }
            catch(Exception e)
            {
               log.Error(e);
            }
			
			// Define is the fallback when no mode was set, including when the try block failed
			// before setting one.
			result["ObjectSelectionOptions"] = objectSelection ?? ObjectSelectionOptions.Define;

			if (member != null && member.RawMember != null)
			{
				// Inherited known-type attributes count as well, because GetCustomAttributes is
				// called with inherit set to true.
				var knownTypes = member.RawMember.GetCustomAttributes(typeof(PropertyGridKnownTypeAttribute), true).OfType<PropertyGridKnownTypeAttribute>().ToArray();
				if (knownTypes.Length > 0)
				{
					// Only the labels are sent, in attribute order. The key is left out completely
					// when no known-type attributes exist.
					result["KnownTypes"] = knownTypes.Select(a => a.Label).ToArray();
				}
			}

			return result;
        }
    }
}
