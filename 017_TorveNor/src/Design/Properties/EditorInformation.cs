using System.Runtime.Serialization;
using TorveNor.Design.Form;
using TorveNor.Design.Flow;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// KnownType entries let the derived editor descriptions come through DataContract
	/// deserialization in place of this base type.
	/// </summary>
	[DataContract]
	[KnownType( typeof( FlowStepEditorInformation ) )]
    [KnownType( typeof( FormComponentEditorInformation ) )]
    [KnownType(typeof(ReplaceDateColumnEditorInformation))]
	public class EditorInformation
	{
		/// <summary>
		/// Gets or sets the name of the editor class.
		/// </summary>
		/// <value>The name of the editor class.</value>
		[DataMember]
		public string EditorClassName { get; set; }

		/// <summary>
		/// Gets or sets the name of the MVC editor class.
		/// </summary>
		/// <value>The name of the MVC editor class.</value>
		[DataMember]
		public string MvcEditorClassName { get; set; }

		/// <summary>
		/// Gets or sets the name of the MVC editor group.
		/// </summary>
		/// <value>The name of the MVC editor group.</value>
		[DataMember]
		public string MvcEditorGroupName { get; set; }

        /// <summary>
        /// Gets or sets the type of the editor.
        /// </summary>
        /// <value>The type of the editor.</value>
        [DataMember]
        public ObjectEditorType EditorType { get; set; }

		/// <summary>
		/// Gets or sets the name.
		/// </summary>
		/// <value>The name.</value>
		[DataMember]
		public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        [DataMember]
        public string Description { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether [show in property grid].
		/// </summary>
		/// <value><c>true</c> if [show in property grid]; otherwise, <c>false</c>.</value>
		[DataMember]
		public bool ShowInPropertyGrid { get; set; }

	}
}
