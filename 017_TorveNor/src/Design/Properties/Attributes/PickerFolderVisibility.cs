using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Properties.Attributes
{
	/// <summary>
	/// How to choose folders in the picker
	/// </summary>
	public enum PickerFolderVisibility
	{
        /// <summary>
        /// Default
        /// </summary>
		[Description("Visible Folders")]
		Visible,
		/// <summary>
		/// Visible is listed first, so it is the zero value and the default.
		/// </summary>
		[Description("All Folders")]
		All
	}


}
