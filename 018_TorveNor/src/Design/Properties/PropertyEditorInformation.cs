using System.Runtime.Serialization;

namespace TorveNor.Design.Properties {
	/// <summary>
	/// Used to return to the HTML layer all the information about a property and it's sub-properties editor
	/// that it needs to know.
	/// </summary>
	[DataContract]
	public class PropertyEditorInformation {
		/// <summary>
		/// These members travel to the HTML layer by DataContract. Renaming one changes the wire
		/// contract.
		/// </summary>
		[DataMember]
		public string EditorClassName { get; set; }
		[DataMember]
		public string[] PropertyPath { get; set; }
		[DataMember]
		public string PropertyName { get; set; }
		/// <summary>
		/// indicates the index of the item if an array or list
		/// </summary>
		[DataMember]
		public int? PropertyIndex { get; set; }

		/// <summary>
		/// Internal constructor used by GetPropertyContext. The public parameterless constructor is
		/// kept for deserialization.
		/// </summary>
		internal PropertyEditorInformation(string editorClassName) {
			EditorClassName = editorClassName;
		}

		public PropertyEditorInformation() {
		}

	}
}
