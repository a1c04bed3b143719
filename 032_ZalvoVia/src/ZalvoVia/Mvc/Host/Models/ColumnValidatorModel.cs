
/*
 * Describes one CSV column's validation rule: its index, expected type, null handling and default.
 */
namespace ZalvoVia.Mvc.Host.Models
{
    public class ColumnValidatorModel
    {
        public bool NullsAllowed { get; set; }
        public string DefaultValueIfNull { get; set; }
        public CSVValidationType TypeExpected { get; set; }
        public int Column { get; set; }
    }
}
