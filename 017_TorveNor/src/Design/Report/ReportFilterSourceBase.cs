/*
 * Base class for report filters that also act as report data sources. By default it exposes no
 * fields. It supplies a default data driver when none is assigned, and it picks ordering fields
 * from the string-typed fields.
 */
using TorveNor.Design.Properties;
using System.Linq;

namespace TorveNor.Design.Report
{
    public abstract class ReportFilterSourceBase : ReportFilterBase, ISqlReportDataSource, IReportDataSource
    {
        protected IReportDataDriver _driver;

        [PropertyHidden]
        public virtual ReportFieldData[] ReportFields
        {
            get { return new ReportFieldData[] { }; }
        }

        [PropertyHidden]
        public virtual IReportDataDriver Driver
        {
            get
            {
                // A new DefaultDataDriver is created on every read while _driver is null. It is
                // never cached.
                if (_driver == null)
                    return new DefaultDataDriver();
                return _driver;
            }
        }

        [PropertyHidden]
        public virtual ReportFieldData[] OrderByUniqueFields
        {
            get
            {
                // A null field list counts as empty. Example: the fields Id:int, Name:string,
                // Code:string and City:string yield Name and Code.
                return (ReportFields ?? new ReportFieldData[0]).Where(r => r.DataType == typeof(string)).Take(2).ToArray();
            }
        }

    }
}
