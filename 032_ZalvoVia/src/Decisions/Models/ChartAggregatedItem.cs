/*
 * Turns one AggregatedDataItem of a report matrix into a chart point: the constructor copies the
 * label, value and navigation flag, shortens the display label, and reads the row and column
 * names. It then builds a unique key with GenerateKey and a readable title with SetTitle.
 * GenerateKey is static, so a key can be computed for an item without building a point.
 * UpdateSourceColors fills ColorString from user-defined label colours first and from matching
 * field definitions second.
 */
using NorbeTix.UI.Utilities;
using TorveNor;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.SubcalcFields;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Reporting;
using System.Linq;
using System.Text;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using ZalvoVia.Mvc.Host.Controllers;
using ZalvoVia.Mvc.Host.Helpers;

namespace Decisions.Models
{
    public class ChartAggregatedItem
    {
        public string Label { get; private set; }
        public string DisplayLabel { get; private set; }
        public object Value { get; private set; }
        public bool Navigable { get; private set; }
        public string ColorString { get; set; }
        public string IntersectionDataKey { get; private set; }
        public string ColumnName { get; private set; }
        public string RowName { get; private set; }
        public string Title { get; private set; }
        /// <summary>
        /// item must not be null: GenerateKey returns an empty key for null, but the following
        /// lines read item.Label directly.
        /// </summary>
        public ChartAggregatedItem(AggregatedDataItem item, int shortenLabelsAt = 0)
        {
            IntersectionDataKey = GenerateKey(item);
            Label = item.Label;
            // Only labels longer than a positive shortenLabelsAt are shortened. For 20 the helper
            // gets 20, (int)7.0 = 7 and (int)12.0 = 12, since the casts truncate toward zero.
            DisplayLabel = (shortenLabelsAt > 0 && item.Label.Length > shortenLabelsAt) 
                ? StringUtils.CreateShortVariableName(item.Label, shortenLabelsAt, (int)(shortenLabelsAt * 0.35), (int)(shortenLabelsAt * 0.6)) 
                : item.Label;
            Value = item.Value;
            Navigable = item.Navigable;
            RowName = item.Intersection?.Row is null ? string.Empty : item.Intersection.Row.Name;
            ColumnName = item.Intersection?.Column is null ? string.Empty : item.Intersection.Column.Name;
            SetTitle(item.Intersection);
        }  

        /// <summary>
        /// For column FY2020, row Revenue, Path [A, B] and label X the key is
        /// chart_unique_path/FY2020/Revenue/A/B/X; without an item, intersection or column it is
        /// empty.
        /// </summary>
        public static string GenerateKey(AggregatedDataItem item)
        {
            // A missing row gives an empty row part in the key.
            if (item is null || item.Intersection is null || item.Intersection.Column is null)
                return string.Empty;
            
            var column = item.Intersection.Column.Name;
            var row = item.Intersection.Row?.Name ?? string.Empty;
            var keyBuilder = new StringBuilder("chart_unique_path");
            keyBuilder.AppendFormat("/{0}/{1}", column, row);
            //add in the path 
            foreach (var partOfPath in (item.Path ?? new string[0]).Concat(new[] { item.Label ?? string.Empty }))
            {
                // A null Path adds no segments, and a null Label still appends a final slash with
                // nothing after it.
                keyBuilder.AppendFormat("/{0}", partOfPath);
            }
            return keyBuilder.ToString();
        }
        
        /// <summary>
        /// Prefixes each ancestor found through Parent, so column FY2020 under Mining and row
        /// Revenue under Internal give "Mining &gt; FY2020 x Internal &gt; Revenue data"; no
        /// intersection gives an empty title.
        /// </summary>
        private void SetTitle(IntersectionData intersection)
        {
            if (intersection is null)
            {
                Title = string.Empty;
                return;
            }
            // set title
            // build two sections:    
            // front bit = [dim]+  eg "FY2019" or "Mining > FY2020"                    
            // end bit = [dim] eg "Internal" or "Internal > Revenue"
            var frontCat = intersection.Column?.Name;
            DataDimension frontParent = intersection.Column?.Parent;
            while (frontParent != null)
            {
                frontCat = frontParent.Name + " > " + frontCat;
                frontParent = frontParent.Parent;
            }

            var endCat = intersection.Row?.Name;
            DataDimension endParent = intersection.Row?.Parent;
            while (endParent != null)
            {
                endCat = endParent.Name + " > " + endCat;
                endParent = endParent.Parent;
            }
            
            // A blank column part drops the " x " separator, so a missing column gives "Revenue
            // data".
            Title = string.Format("{0}{1} data",
                string.IsNullOrWhiteSpace(frontCat) ? string.Empty : $"{frontCat} x ",
                string.IsNullOrWhiteSpace(endCat) ? string.Empty : endCat);
            
        }

        /// <summary>
        /// A null item or fieldsDefinitions returns early. A user pair whose Name equals the label
        /// wins; otherwise the field definition whose OutputName matches the row name (when useRow
        /// is set) or the column name is used. ColorString keeps its old value when no colour is
        /// found.
        /// </summary>
        private void UpdateSourceColors(AggregatedDataItem item, bool useRow, SubCalcFieldDefinition[] fieldsDefinitions, bool useUserDefinedColors,  DataPair[] userDefinedColors)
        {
            if (item == null || fieldsDefinitions== null)
            {
                return;
            }

            DesignerColor color = null;

            if (useUserDefinedColors)
            {
                DataPair pair = (userDefinedColors ?? new DataPair[0]).FirstOrDefault(p => p.Name == item.Label.ToString());
                if (pair != null)
                {
                    // A pair whose OutputValue is not a DesignerColor leaves color null, so the
                    // lookup falls through to the field definitions.
                    color = pair.OutputValue as DesignerColor;
                }
            }

            if (color == null)
            {
                if (item.Intersection == null)
                    return;

                SubCalcFieldDefinition fieldDefinition = null;
                if (useRow)
                {
                    if (item.Intersection.Row != null)
                        fieldDefinition = fieldsDefinitions.FirstOrDefault(f => f.OutputName == item.Intersection.Row.Name);
                }
                else
                {
                    if (item.Intersection.Column != null)
                        fieldDefinition = fieldsDefinitions.FirstOrDefault(f => f.OutputName == item.Intersection.Column.Name);
                }

                if (fieldDefinition != null && fieldDefinition.Color != null)
                {
                    color = fieldDefinition.Color;
                }
            }

            if (color != null)
                ColorString = DesignerColorUtilities.GetColorString(color);
        }
    }
}
