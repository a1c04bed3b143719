using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Design.Report;

namespace TorveNor.Design.Properties
{
	/// <summary>
	/// The KnownType entries let the serializer send these subclasses where an EditorInformation is
	/// expected. A new subclass that crosses the service must be added here too.
	/// </summary>
	[DataContract]
	[KnownType(typeof(FormComponentEditorInformation))]
	[KnownType(typeof(FlowStepEditorInformation))]
    [KnownType(typeof(ReplaceDateColumnEditorInformation))]
	public class EditorInformation
	{
		/// <summary>
		/// This is the className of the editor that will be used to edit the object.
		/// </summary>
		[DataMember]
		public string EditorClassName { get; set; }
        
		/// <summary>
		/// Mvc editor name and group are sent together with EditorClassName; nothing in this class
		/// requires them to be set.
		/// </summary>
		[DataMember]
        public string MvcEditorClassName { get; set; }

        [DataMember]
        public string MvcEditorGroupName { get; set; }

        /// <summary>
		/// This is a hint to the system to define how the editor is shown.
		/// </summary>
		[DataMember]
		public ObjectEditorType EditorType { get; set; }



		/// <summary>
		/// Display name and description of the editor.
		/// </summary>
		[DataMember]
		public string Name { get; set; }
		
		//Description of what this class is and what it does
		[DataMember]
		public string Description { get; set; }
		
	}
}
