namespace NorbeTix.UI.Forms {
	/// <summary>
	/// Defines where to get the initial data for a given control
	/// </summary>
	public enum SilverFormComponentInitialSource {
		/// <summary>
		/// Constant is zero, so a component with no source set starts from its constant value.
		/// </summary>
		[System.ComponentModel.Description("Constant Value")]
		Constant = 0,
		[System.ComponentModel.Description("From Flow Data")]
		FromData = 1
	}
}
