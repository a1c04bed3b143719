/*
 * Defines a boolean field filter over nullable bool that passes the field and match type straight
 * to the shared boolean base.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public class NullableBooleanFieldFilter : BaseBooleanFieldFilter<bool?>
    {
        public NullableBooleanFieldFilter()
        {
        }

        public NullableBooleanFieldFilter(ReportFieldData field, BooleanMatchType oper) : base(field, oper)
        {
        }
    }
}
