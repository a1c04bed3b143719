namespace RalroRel.Models
{
    /// <summary>
    /// Request model for parsing the text typed into a date picker: the text, the value selected
    /// before, and the format both are written in (the portal's date and time format when empty).
    /// </summary>
    public class ParseTextDateModel
    {
        public string SelectedDateTimeValue { get; set; }
        public string CurrentText { get; set; }
        public string DateTimeFormat { get; set; }
    }
}
