/*
 * Computes a report cell that turns a document ID in the field's column into image data. Empty or
 * non-string cell values come back unchanged. Otherwise the DocumentService data URL for that ID,
 * looked up for the current user, becomes a size-to-fit ReportImageData that is 4 by 4, and an
 * empty URL gives an empty string.
 */
using System;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.Form;
using TorveNor.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
    public class DocumentIdForImageInlineField : AbstractTextInlineField
    {
        public override object Calc(DataRow row)
        {
            object cellVal = row[this.column];
            string docId = cellVal as string;

            if (String.IsNullOrEmpty(docId))
                return cellVal;

            var documentUrl = DocumentService.Instance.GetDocumentDataURL(UserContextHolder.GetCurrent(), docId, null);

            return !string.IsNullOrEmpty(documentUrl) ? new ReportImageData{ImageUrl = documentUrl, Height = 4, Width = 4 , SizeToFit = true} : string.Empty;
            
        }

        public override Type DataType { get{ return typeof(ReportImageData); } }
    }
}
