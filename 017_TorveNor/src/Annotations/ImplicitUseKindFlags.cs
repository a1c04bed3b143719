using System;



namespace TorveNor.Annotations
{
	/// <summary>
	/// Bit flags that combine; Default is 1|2|4 = 7.
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Defined in terms of later members, which C# allows for constant enum values.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

		/// <summary>
		/// Only entity marked with attribute considered used.
		/// </summary>
		Access = 1,

		/// <summary>
		/// Indicates implicit assignment to a member.
		/// </summary>
		Assign = 2,

		/// <summary>
		/// Indicates implicit instantiation of a type with fixed constructor signature.
		/// That means any unused constructor parameters won't be reported as such.
		/// </summary>
		InstantiatedWithFixedConstructorSignature = 4,

		/// <summary>
		/// Indicates implicit instantiation of a type.
		/// </summary>
		InstantiatedNoFixedConstructorSignature = 8,
	}
}
