namespace TorveNor.Design.Report.Service.FilterFactory
{
    /// <summary>
    /// Yes/no filter for a boolean field that cannot be null; all behaviour comes from the base
    /// class.
    /// </summary>
    public class BooleanFieldFilter : BaseBooleanFieldFilter<bool>
    {
        public BooleanFieldFilter()
        {
        }

        public BooleanFieldFilter(ReportFieldData field, BooleanMatchType oper) : base(field, oper)
        {
        }
    }
}
