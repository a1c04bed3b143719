using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	/// <summary>
	/// Options for actions to take if the image is too large to fit on the page.
	/// </summary>
	[DataContract]
	public enum ImageSizePreference
	{
		/// <summary>
		/// If the image is larger than the page size, it will be resized proportionately
		/// to fit on the page.
		/// </summary>
		[Description("Resize if image larger than a page")]
		[EnumMember]
		ResizeIfTooBig,

		/// <summary>
		/// A page break will be added to the document before adding the image.
		/// </summary>
		[EnumMember]
		[Description("Page break before image")]
		PageBreakBeforeImage
	}
}
