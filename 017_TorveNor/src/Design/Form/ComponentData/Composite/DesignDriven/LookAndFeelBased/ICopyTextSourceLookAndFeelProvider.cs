namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{
	/// <summary>
	/// Enables a lookAndFeelProvider to provide the main composite control knowledge about the ability to copy the text source
	/// </summary>
	public interface ICopyTextSourceLookAndFeelProvider
	{
		/// <summary>
		/// When true, the control lets the user copy its text source.
		/// </summary>
		bool IsCopyable{get;}
	}
}
