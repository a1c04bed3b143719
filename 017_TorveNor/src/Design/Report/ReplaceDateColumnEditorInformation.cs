/*
 * Describes an editor that offers to replace a report date column with a calculated column of a
 * named type, carrying the source column and the calculated type name through data contract
 * serialization.
 */
using TorveNor.Design.Properties;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report
{
    [DataContract]
    public sealed class ReplaceDateColumnEditorInformation : EditorInformation
    {
        [DataMember]
        public string CalculatedColumnTypeName { get; set; }

        [DataMember]
        public string SourceColumnId { get; set; }

        public ReplaceDateColumnEditorInformation()
        {
        }

        /// <summary>
        /// Rejects a null, empty or whitespace type name, uses the column's Title as the source
        /// column id, and names the action from the type name split at camel-case boundaries.
        /// </summary>
        public ReplaceDateColumnEditorInformation(ReportColumn column, string calcColumnTypeName)
        {
            if (string.IsNullOrWhiteSpace(calcColumnTypeName))
            {
                throw new ArgumentNullException("calcColumnTypeName");
            }

            CalculatedColumnTypeName = calcColumnTypeName;
            this.SourceColumnId = column.Title;
            this.EditorClassName = "Silverdark.Designers.Reports.ObjectEditors.ReplaceDateColumnEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null";
            this.EditorType = ObjectEditorType.BelowProperties;
            Name = $"Replace with '{calcColumnTypeName.SplitCamelCaseString(false)}'";
        }
    }
}
