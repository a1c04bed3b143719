/*
 * Custom report data source and delegated entity in which every member, including both indexer
 * accessors, throws NotSupportedException, so it supplies no data, fields or delegation.
 */
using System;
using System.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor;

namespace TorveNor.Design.Report
{
    public class RunFlowReportDataSource : AbstractCustomDataSource, IDelegatedEntity
    {

        public override bool Applies(ReportDefinition definition)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fails on any call, whatever filters, limit or page index are passed, so this source
        /// cannot be used to fetch rows.
        /// </summary>
        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            throw new NotSupportedException();
        }

        public override ReportFieldData[] ReportFields
        {
            get
            {
                throw new NotSupportedException();
            }
        }

        public object GetEntityDelegation()
        {
            throw new NotSupportedException();
        }

        public object this[string name]
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }
    }
}
