/*
 * Carries the result of a page edit session across the data contract. It has fixed numbered slots
 * for up to twenty content areas and ten file URLs, plus page properties, title and description.
 * Every property is a DataMember, so renaming any of them changes the serialized member names that
 * the other side of the contract expects.
 */
using TorveNor.ServiceLayer.Services.CMS.Editing;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
	[DataContract]
	public class PageEditCompletedData
	{
		#region Content Areas

		/// <summary>
		/// The areas are fixed numbered properties rather than a collection, so one edit carries at
		/// most twenty; a twenty-first area needs a new property here.
		/// </summary>
		[DataMember]
		public string ContentArea1 { get; set; }

		[DataMember]
		public string ContentArea2 { get; set; }

		[DataMember]
		public string ContentArea3 { get; set; }

		[DataMember]
		public string ContentArea4 { get; set; }

		[DataMember]
		public string ContentArea5 { get; set; }

		[DataMember]
		public string ContentArea6 { get; set; }

		[DataMember]
		public string ContentArea7 { get; set; }

		[DataMember]
		public string ContentArea8 { get; set; }

		[DataMember]
		public string ContentArea9 { get; set; }

		[DataMember]
		public string ContentArea10 { get; set; }

		[DataMember]
		public string ContentArea11 { get; set; }

		[DataMember]
		public string ContentArea12 { get; set; }

		[DataMember]
		public string ContentArea13 { get; set; }

		[DataMember]
		public string ContentArea14 { get; set; }

		[DataMember]
		public string ContentArea15 { get; set; }

		[DataMember]
		public string ContentArea16 { get; set; }

		[DataMember]
		public string ContentArea17 { get; set; }

		[DataMember]
		public string ContentArea18 { get; set; }

		[DataMember]
		public string ContentArea19 { get; set; }

		[DataMember]
		public string ContentArea20 { get; set; }
		#endregion

		#region File URLs
		/// <summary>
		/// The ten file URL slots follow the same fixed numbering, and a slot that is never set
		/// stays null.
		/// </summary>
		[DataMember]
		public string FileUrl1 { get; set; }

		[DataMember]
		public string FileUrl2 { get; set; }

		[DataMember]
		public string FileUrl3 { get; set; }

		[DataMember]
		public string FileUrl4 { get; set; }

		[DataMember]
		public string FileUrl5 { get; set; }

		[DataMember]
		public string FileUrl6 { get; set; }

		[DataMember]
		public string FileUrl7 { get; set; }

		[DataMember]
		public string FileUrl8 { get; set; }

		[DataMember]
		public string FileUrl9 { get; set; }

		[DataMember]
		public string FileUrl10 { get; set; }
		#endregion

		/// <summary>
		/// Page properties
		/// </summary>
		[DataMember]
		public PageProperties Properties { get; set; }
		
		/// <summary>
		/// Sets the PageTitle of the page realted to this Edit Session.
		/// </summary>
		[DataMember]
		public string PageTitle { get; set; }

		/// <summary>
		/// Sets the description of the page related to this Edit Session.
		/// </summary>
		[DataMember]
		public string Description { get; set; }

	}
}
