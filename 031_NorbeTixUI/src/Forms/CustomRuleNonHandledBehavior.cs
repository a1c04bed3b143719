namespace NorbeTix.UI.Forms {
	/// <summary>
	/// Describes how a rule should behave when it fails to apply
	/// </summary>
	public enum CustomRuleNonHandledBehavior { 
		/// <summary>
		/// Explicit values keep stored settings stable; Ignore is zero, so an unset field defaults
		/// to it.
		/// </summary>
		Ignore = 0,
		ValidationWarn = 1, 
		ValidationError = 2
	}
}
