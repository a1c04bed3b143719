/*
 * Adds editing to a report data source and filter. Implementers expose the editable field names,
 * accept new values for a row id as data pairs, and are told when editing of a row completes.
 */
using System.Drawing.Design;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report
{
    public interface IEditableReportDataSource : IReportDataSource, IReportFilter
    {
        string[] EditableFields { get; }
        
        void EditComplete(string rowId);

        void SetValues(string rowId, DataPair[] values);
    }
}
