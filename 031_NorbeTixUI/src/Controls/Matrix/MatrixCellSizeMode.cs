using System.ComponentModel;

namespace NorbeTix.UI.Controls.Matrix {
	/// <summary>
	/// Describes how a cell should be sized when rendered in a matrix (table-like) layout
	/// </summary>
	public enum MatrixCellSizeMode {
		[Description("Auto Size")]
		Auto, 
		/// <summary>
		/// Only Stretch has no Description attribute, so any display text for it must come from its
		/// name.
		/// </summary>
		Stretch,
		[Description("Use Minimum")]
		UseMinimum,
		[Description("Use Specified Value")]
		UseValue
		
	}
}
