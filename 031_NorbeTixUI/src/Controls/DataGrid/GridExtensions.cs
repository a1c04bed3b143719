/*
 * Extension methods that read a DataGrid column's binding to recover its field path, display
 * format, culture and report column identifiers. Each column overload returns null for columns
 * that are not DataGridBoundColumn. Otherwise it hands the column's Binding to a Binding overload
 * or inspects it directly. In several of these methods, a ConverterParameter of the right type
 * takes precedence over the plain binding path.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Linq;
using NorbeTix.UI.Controls.DataGrid;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities.Data;
using System.Globalization;

namespace NorbeTix.UI.Controls.DataGrid
{
    public static class GridExtensions
    {
        public static string GetPathFromBinding(this DataGridColumn column)
        {
            DataGridBoundColumn col=column as DataGridBoundColumn;
            if (col == null) 
                return null;

            // A binding that is not a Binding becomes null here, and the Binding overload handles
            // null.
            return (col.Binding as Binding).GetPathFromBinding();
        }

        public static string GetPathFromBinding(this Binding binding)
        {
            // A string ConverterParameter is treated as the path and wins over Binding.Path.
            // Otherwise the path text is returned, or null when there is no binding or no path.
            if (binding == null || !(binding.ConverterParameter is string) )
            {                
                return binding == null || binding.Path == null ? null : binding.Path.Path;
            }
            return (string)binding.ConverterParameter;
        }

        public static string GetFormattingFromBinding(this DataGridColumn column)
        {
            DataGridBoundColumn col=column as DataGridBoundColumn;
            if (col == null) return null;

            return (col.Binding as Binding).GetFormattingFromBinding();
        }

        public static string GetFormattingFromBinding(this Binding binding)
        {
            string format = null;

            if (binding != null)
            {
                if (!string.IsNullOrEmpty(binding.StringFormat))
                {
                    // A bare format specifier is wrapped into a composite format: "N2" becomes
                    // "{0:N2}". A format that already contains a brace, such as "{0:N2} kg", is
                    // returned unchanged.
                    if (!binding.StringFormat.Contains("{"))
                        format = "{0:" + binding.StringFormat + "}";
                }

                return format ?? binding.StringFormat;
            }

            return format;
        }

        public static System.Globalization.CultureInfo GetCultureFromBinding(this DataGridColumn column)
        {
            DataGridBoundColumn col=column as DataGridBoundColumn;
            if (col == null) return null;

            return (col.Binding as Binding).GetCultureFromBinding();
        }

        public static System.Globalization.CultureInfo GetCultureFromBinding(this Binding binding)
        {
            System.Globalization.CultureInfo culture = null;

            // Only the binding's ConverterCulture is consulted; null means the binding sets no
            // culture.
            if (binding != null)
                culture = binding.ConverterCulture;

            return culture;
        }

        /// <summary>
        /// Unlike GetPathFromBinding, this tries the binding path first, then a string converter
        /// parameter, then a string fallback value. A result that is empty or only whitespace
        /// counts as missing and moves on to the next option.
        /// </summary>
        public static string GetColumnFieldName(this DataGridColumn column)
        {
            var boundColumn = column as DataGridBoundColumn;
            if (boundColumn == null)
                return null;

            string fieldName = null;

            // First option : the field name comes from the binding path
            if((boundColumn.Binding as Binding).Path != null)
                fieldName = (boundColumn.Binding as Binding).Path.Path;

            // Second option : the field name comes from the binding converter parameter
            if(string.IsNullOrWhiteSpace(fieldName))
                fieldName = (boundColumn.Binding as Binding).ConverterParameter as string;

            // Third option : use fallback value !?
            if(string.IsNullOrWhiteSpace(fieldName))
                fieldName = (boundColumn.Binding as Binding).FallbackValue as string;

            return fieldName;
        }

        public static string GetColumnContextId(this DataGridColumn column)
        {
            var boundColumn = column as DataGridBoundColumn;
            if (boundColumn == null)
                return null;

            string contextId = null;

            // Only a ReportColumnInfo converter parameter yields a context id. Any other parameter
            // type, including a string path, gives null.
            var columnInfo = (boundColumn.Binding as Binding).ConverterParameter as ReportColumnInfo;
            if(columnInfo != null)
                return columnInfo.ObjectContextID;

            return contextId;
        }

        public static string GetColumnId(this DataGridColumn column)
        {
            var boundColumn = column as DataGridBoundColumn;
            if (boundColumn == null)
                return null;

            string columnId = null;

            // Uses the same ReportColumnInfo lookup as GetColumnContextId, but returns the Id of
            // the column info.
            var columnInfo = (boundColumn.Binding as Binding).ConverterParameter as ReportColumnInfo;
            if(columnInfo != null)
                return columnInfo.Id;

            return columnId;
        }
    }
}
