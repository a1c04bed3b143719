using System;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// An attribute that will show the editor as a checkbox (regardless of the type of the underling data).
	/// </summary>
	/// <remarks>
	/// Note that this will convert the underlying data to <see cref="Boolean"/>. Ergo, if the underlying data
	/// is some string or object, this may cause unexpected results, such as a checkbox that is always checked.
	/// </remarks>
	public sealed class BooleanEditorAttribute : PropertyEditorAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="BooleanEditorAttribute"/> class.
		/// </summary>
		public BooleanEditorAttribute() : base("default:check") { }
	}

	/// <summary>
	/// An attribute that will show the editor as a nullable checkbox (regardless of the type of the underling data).
	/// </summary>
	/// <remarks>
	/// Note that this will convert the underlying data to <see cref="Boolean"/>. Ergo, if the underlying data
	/// is some string or object, this may cause unexpected results, such as a checkbox that is always checked.
	/// </remarks>
	public sealed class NullableBooleanEditorAttribute : PropertyEditorAttribute
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NullableBooleanEditorAttribute"/> class.
		/// </summary>
		public NullableBooleanEditorAttribute()
			: base("default:nullablecheck")
		{ }
	}
	
}
