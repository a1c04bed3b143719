using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Controls {
	/// <summary>
	/// Date picker subclass with no added behaviour.
	/// </summary>
	public class SilverDatePicker : DatePicker {

	} // public class - SilverDatePicker

} // namespace
