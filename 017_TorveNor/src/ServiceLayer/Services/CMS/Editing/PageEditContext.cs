/*
 * Carries one page's editable state as serializable data: location and identity strings, CSS
 * details, sub-page names, a nested PageProperties object, twenty text slots and ten file slots.
 * Each slot pairs a template area descriptor with a string Value. Every property in all four
 * classes is a DataMember of a DataContract class, so each one takes part in data-contract
 * serialization. The classes hold no logic; callers fill and read the properties directly.
 */
using System.ComponentModel;
using System.Runtime.Serialization;

using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.CMS.Templates;

namespace TorveNor.ServiceLayer.Services.CMS.Editing
{
	/// <summary>
	/// Contains all the editable properties of a page
	/// </summary>
	[DataContract]
	public class PageEditContext
	{
		#region Properties

		[DataMember]
		public string SiteRootFolderPath { get; set; }
		[DataMember]
		public string PageFolderPath { get; set; }
		[DataMember]
		public string PageID { get; set; }
		[DataMember]
		public string PageTitle { get; set; }
		[DataMember]
		public string Description { get; set; }
		[DataMember]
		public string SiteFolderID { get; set; }	
		[DataMember]
		public string[] CssClasses { get; set; }
		[DataMember]
		public string [] SubPages { get; set; }

		[DataMember]
		public string CssName { get ; set; }

		[DataMember]
		public PageProperties Properties { get; set; }	// Properties such as SEO and Keywords in child object

		/// <summary>
		/// Content areas are fixed numbered slots rather than a collection, so reaching a slot by
		/// index means choosing the property by name. A slot that is never assigned stays null, so
		/// readers must check each slot before use.
		/// </summary>
		[DataMember]
		public PageTextContent ContentArea1 { get; set; }
		[DataMember]
		public PageTextContent ContentArea2 { get; set; }
		[DataMember]
		public PageTextContent ContentArea3 { get; set; }
		[DataMember]
		public PageTextContent ContentArea4 { get; set; }
		[DataMember]
		public PageTextContent ContentArea5 { get; set; }
		[DataMember]
		public PageTextContent ContentArea6 { get; set; }
		[DataMember]
		public PageTextContent ContentArea7 { get; set; }
		[DataMember]
		public PageTextContent ContentArea8 { get; set; }
		[DataMember]
		public PageTextContent ContentArea9 { get; set; }
		[DataMember]
		public PageTextContent ContentArea10 { get; set; }
		[DataMember]
		public PageTextContent ContentArea11 { get; set; }
		[DataMember]
		public PageTextContent ContentArea12 { get; set; }
		[DataMember]
		public PageTextContent ContentArea13 { get; set; }
		[DataMember]
		public PageTextContent ContentArea14 { get; set; }
		[DataMember]
		public PageTextContent ContentArea15 { get; set; }
		[DataMember]
		public PageTextContent ContentArea16 { get; set; }
		[DataMember]
		public PageTextContent ContentArea17 { get; set; }
		[DataMember]
		public PageTextContent ContentArea18 { get; set; }
		[DataMember]
		public PageTextContent ContentArea19 { get; set; }
		[DataMember]
		public PageTextContent ContentArea20 { get; set; }

		/// <summary>
		/// File slots follow the same fixed-slot pattern as the content areas, with ten slots,
		/// File1 to File10. Any of them can be null.
		/// </summary>
		[DataMember]
		public PageFileContent File1 { get; set; }
		[DataMember]
		public PageFileContent File2 { get; set; }
		[DataMember]
		public PageFileContent File3 { get; set; }
		[DataMember]
		public PageFileContent File4 { get; set; }
		[DataMember]
		public PageFileContent File5 { get; set; }
		[DataMember]
		public PageFileContent File6 { get; set; }
		[DataMember]
		public PageFileContent File7 { get; set; }
		[DataMember]
		public PageFileContent File8 { get; set; }
		[DataMember]
		public PageFileContent File9 { get; set; }
		[DataMember]
		public PageFileContent File10 { get; set; }

		
		#endregion
	}
	
	/// <summary>
	/// Represents a template File area editable from a template page
	/// </summary>
	[DataContract]
	public class PageFileContent
	{
        /// <summary>
        /// Descriptor of the template image area this slot fills.
        /// </summary>
        [DataMember]
        public PageTemplateImage FileArea { get; set; }

        /// <summary>
        /// Entered value for the file area, kept as a plain string. Nothing here enforces its
        /// format.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
	}
	
	/// <summary>
	/// Represents a template rich text area editable from the template page
	/// </summary>
	[DataContract]
	public class PageTextContent
	{

        /// <summary>
        /// Descriptor of the template text area this slot fills, kept beside the edited text.
        /// </summary>
        [DataMember]
        public PageTemplateText ContentArea { get; set; }

        /// <summary>
        /// Text entered for this area, kept as a plain string. Nothing here enforces its markup.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
	}
	
	/// <summary>
	/// Represents general page properties such as name, description and SEO information (keywords)
	/// </summary>
	[DataContract]
	public class PageProperties
	{

		[DataMember]
		public string Name { get; set; }

		[DataMember]
		public string Description { get; set; }

		/// <summary>
		/// A plain bool, so it reads false until it is set.
		/// </summary>
		[DataMember]
		public bool IsPublished { get; set; }

		/// <summary>
		/// Null unless assigned; an empty array and null are different values.
		/// </summary>
		[DataMember]
		public string[] Keywords { get; set; }

        /// <summary>
        /// The template is referenced by its id string rather than by a template object.
        /// </summary>
        [DataMember]
        public string TemplateId { get; set; }
	}
}
