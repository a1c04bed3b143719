/*
 * Plain data carriers for generated report code: one column-to-property mapping with its type, and
 * one runtime-editable filter with its argument-bound properties.
 */
namespace TorveNor.Design.Report
{
    public class ReportCodeResultFieldMapping
    {
        public string FieldName { get; set; }
        public string PropertyName { get; set; }
        public string DataType { get; set; }
    }

    public class CodeFilter
    {
        public string DataType { get; set; }
        public string FilterId { get; set; }

        public CodeFilterProperty[] Properties { get; set; }
    }

    
}
