using System;
using TorveNor.Design.Page;
using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Every concrete subtype must be listed here, or DataContract serialization rejects it.
    /// </summary>
    [DataContract]
    [KnownType(typeof(ExportLayout))]
    [KnownType(typeof(ExportImage))]
    [KnownType(typeof(ExportChart))]
    [KnownType(typeof(ExportText))]
    [KnownType(typeof(ExportHtmlText))]
    [KnownType(typeof(ExportMatrixView))]
    [KnownType(typeof(ExportReportView))]
    [KnownType(typeof(ExportTemplateContent))]
    [KnownType(typeof(ExportTemplateData))]
    [KnownType(typeof(ExportPageBreak))]
    public abstract class ExportElement
	{
		/// <summary>
		/// Each new element gets a unique Id. Deserializing overwrites it with the stored value.
		/// </summary>
		private string id = Guid.NewGuid().ToString();

        [DataMember]
		public string Id
		{
			get { return id; }
			set { id = value; }
		}

        [DataMember]
		public string ComponentId { get; set; }


		/// <summary>
		/// Width and Height may be null. Nothing here supplies Auto.
		/// </summary>
		[DataMember]
		public ExportDimension Width { get; set; }
		
		[DataMember]
		public ExportDimension Height { get; set; }

		/// <summary>
		/// Writes the element into an HTML export; null for elements that have no HTML form.
		/// </summary>
		public virtual IHtmlRenderer HtmlRenderer
		{
			get { return null; }
		}

		/// <summary>
		/// Draws the element into a PDF export; null for elements that have no PDF form.
		/// </summary>
		public virtual IPDFRenderer PDFRenderer
		{
			get { return null; }
		}
	}

}
