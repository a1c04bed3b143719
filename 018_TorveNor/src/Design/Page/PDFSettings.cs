/*
 * Serializable PDF export options: a nullable page orientation and page size, which may be left
 * unset, and a print template given as an export element.
 */
using TorveNor.Design.Page.Layouts;
using System.Runtime.Serialization;

namespace TorveNor.Design.Page
{
	[DataContract]
	public sealed class PDFSettings
	{
		[DataMember]
		public PDFPageOrientation? PageOrientation { get; set; }

		[DataMember]
		public PDFPageSize? PageSize { get; set; }

		[DataMember]
		public ExportElement PrintTemplate { get; set; }
	}
}
