using System;



namespace TorveNor.Annotations
{
	/// <summary>
	/// WithMembers is 1|2 = 3, covering the entity and its members.
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		Default = Itself,
		Itself = 1,
		/// <summary>
		/// Members of entity marked with attribute are considered used.
		/// </summary>
		Members = 2,
		/// <summary>
		/// Entity marked with attribute and all its members considered used.
		/// </summary>
		WithMembers = Itself | Members
	}
}
