/*
 * Describes a control that offers named look-and-feel options, holds the selected option's name,
 * and holds its provider.
 */
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{	
	public interface ILookAndFeelBasedControl
	{
		string[] LookAndFeelOptions { get; }
		string SelectedLookAndFeelOption{get;set;}
		BaseLookAndFeelProvider SelectedLookAndFeel { get; set; }
	}
}
