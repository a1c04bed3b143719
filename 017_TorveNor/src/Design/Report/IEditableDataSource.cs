using System;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Lets report data be edited in place. Rows are identified by their rowId string.
    /// </summary>
    public interface IEditableDataSource
    {
        EditableFieldInfo[] GetEditableFields();
        /// <summary>
        /// Combines GetValidationIssues and SaveRow.
        /// </summary>
        ValidationIssue[] ValidateAndSaveRow(String rowId, DataPair[] values);
        ValidationIssue[] GetValidationIssues(string rowId, DataPair[] values);
        void SaveRow(string rowId, DataPair[] values);

        /// <summary>
        /// Can a specific cell be validated or does it require
        /// a full row save
        /// </summary>
        bool ValidateCell { get; }

        /// <summary>
        /// Can a user edit the underlying data...devs can set this
        /// </summary>
        bool Editable { get; set; }
        /// <summary>
        /// Whether the whole row is validated before it is saved.
        /// </summary>
        bool ValidateRow { get; }

    }
}
