namespace ZalvoVia.Mvc.Host.Models
{
	/// <summary>
	/// Properties of daetime editor
	/// </summary>
	public class DateModel
	{
		/// <summary>
		/// dynamic uniqueid for control
		/// </summary>
		public string DateAndTimeEditorInstanceId { get; set; }
		/// <summary>
		/// root name of the control
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// time picker control
		/// </summary>
		public string TimePickerDisplay { get; set; }
		/// <summary>
		/// bind property name
		/// </summary>
		public string DataName { get; set; }
		/// <summary>
		/// registed control name
		/// </summary>
		public string componentname { get; set; }
		/// <summary>
		/// id of the editing context
		/// </summary>
		public string EditingContextId { get; set; }
		/// <summary>
		/// callback function to be called
		/// </summary>
		public string CallbackFunction { get; set; }
		/// <summary>
		/// this able the SR filter option
		/// </summary>
		public string ShowRTEFilter { get; set; }
		/// <summary>
		/// path property to be used
		/// </summary>
		public string Path { get; set; }
		/// <summary>
		/// timepicker style class
		/// </summary>
		public string TimePickerCssClass { get; set; }
		/// <summary>
		/// Datepicker class
		/// </summary>
		public string DatePickerCssClass { get; set; }
	}
}
