using System;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute that defines a set of items to be included in a checkbox-list set.
	/// </summary>
	public class CheckboxListEditorAttribute : StringListAttribute
	{
        /// <summary>
        /// Initializes a new instance of the <see cref="CheckboxListEditorAttribute"/> class.
        /// </summary>
        public CheckboxListEditorAttribute() : base()
        {
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckboxListEditorAttribute"/> class.
		/// </summary>
		/// <param name="values">The values.</param>
        public CheckboxListEditorAttribute(String[] values)
            : base(values)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="CheckboxListEditorAttribute"/> class to fill values with a property or method.
		/// </summary>
		/// <param name="property">The property or method that defines the available values.</param>
		public CheckboxListEditorAttribute(String property)
            : base(property)
		{
		}

		/// <summary></summary>
		public CheckboxListEditorAttribute(String property, double height)
			: base(property, height)
		{
		}
	}
}
