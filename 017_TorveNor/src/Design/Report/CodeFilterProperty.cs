namespace TorveNor.Design.Report
{
    /// <summary>
    /// A filter property set from a generated method argument: ArgumentName names the argument
    /// whose value is copied onto PropertyName.
    /// </summary>
    public class CodeFilterProperty
    {
        public string PropertyName { get; set; }
        public string DataType { get; set; }
        public string ArgumentName { get; set; }
    }
}
