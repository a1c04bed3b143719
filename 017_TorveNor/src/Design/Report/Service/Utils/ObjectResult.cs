/*
 * Holds two settable string values as a plain data carrier, with no logic of its own.
 */
namespace TorveNor.Design.Report.Service.Utils
{
    public class ObjectResult
    {
        public string Value { get; set; }
        public string Value2 { get; set; }
    }
}
