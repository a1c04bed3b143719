using System;
using System.Collections.Generic;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute used to specify that the target editor is an editor for "complex data,"
	/// which means strings, numbers and booleans won't show up because they are handled like
	/// normal.
	/// </summary>
	public class ComplexTypeEditorAttribute : PropertyEditorDataProviderAttribute
    {
        /// <summary>
        /// Null until a constructor sets it, or until GetEditorData sets it to Define.
        /// </summary>
        private ObjectSelectionOptions? objectSelection;
        private void SetupObjectSelection(object target, MemberInformation member)
        {
	        objectSelection = ObjectSelectionOptions.Define;
        }

        /// <summary>
        /// Unlike the array attribute, this logger is per instance.
        /// </summary>
        private Log log = new Log(typeof(ComplexTypeEditorAttribute));

		public ComplexTypeEditorAttribute() : base("default:gridPopup") { }
		/// <summary>
		/// Creates a new ComplexTypeEditorAttribute with specification of multi-edit action.
		/// </summary>
		/// <param name="objectSelection">The object selection.</param>
		public ComplexTypeEditorAttribute(ObjectSelectionOptions objectSelection) : this()
		{
			this.objectSelection = objectSelection;
		}

		/// <summary>
		/// Gets the type that must be edited by the target editor.
		/// </summary>
		/// <value>The type that must be edited by the target editor.</value>
		public override Type TypeOverride
		{
			// The editor always edits the value as a string, whatever the member's real type is.
			get
			{
				return typeof(string);
			}
		}

		/// <summary>
		/// Converts the source value into the target type (used internally).
		/// </summary>
		/// <param name="targetType">Type of the target.</param>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public override object Convert(Type targetType, object value)
		{
			// A null value becomes an empty string, not null. Conversions to any other target type
			// pass the value through unchanged.
			if (targetType == typeof(string))
			{
				return value == null ? string.Empty : value.ToString();
			}
			return value;
		}

        /// <summary>
        /// TypeName is the member's own native type, not an element type. The selection mode is
        /// always set in the result and defaults to Define.
        /// </summary>
        public override Dictionary<string, object> GetEditorData(object target, MemberInformation member)
        {
            Dictionary<string,object> result = new Dictionary<string,object>() ;
	        // Resolution errors are logged and swallowed, so the editor still gets the selection
	        // mode.
	        try
	        {
		        if (member != null && member.MemberType != null)
		        {
					result["TypeName"] = member.MemberType.ToNativeType().FullName;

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
	        
	        result["ObjectSelectionOptions"] = objectSelection ?? ObjectSelectionOptions.Define;
            return result;
        }
    }
}
