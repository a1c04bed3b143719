/*
 * Chart label content; only NameAndValue, the 0 default, has a Description.
 */
namespace TorveNor.Design.Report {
    public enum ChartLabelType : int {
        [System.ComponentModel.Description("Name and Value")]
        NameAndValue = 0,
        Name = 1,
        Value = 2,
        None = 3,
    }
}
