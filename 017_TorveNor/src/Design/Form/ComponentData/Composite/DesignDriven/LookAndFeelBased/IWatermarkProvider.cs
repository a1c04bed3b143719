namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased
{
	/// <summary>
	/// enables a lookandfeelprovider to make declaration regarding the main controls watermark settings
	/// </summary>
	public interface IWatermarkProvider
	{
		/// <summary>
		/// Read by the main control to decide whether to show its translate and watermark settings.
		/// </summary>
		bool IsTranslateVisible{get;}
		bool IsWatermarkVisible{get;}
	} 
}
