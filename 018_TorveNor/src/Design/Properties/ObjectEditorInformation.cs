using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace TorveNor.Design.Properties {

	/// <summary>
	/// This fills out the panel that shows to choose editors for an object context.
	/// </summary>
	[DataContract]
	public class ObjectEditorInformation {
		/// <summary>
		/// Serialized by DataContract so the editor list can be sent to the front end.
		/// </summary>
		[DataMember]
		public EditorInformation[] Editors { get; set; }

		/// <summary>
		/// Copies the sequence into an array at once, so the caller's enumerable is read a single
		/// time and later changes to it are not seen.
		/// </summary>
		internal ObjectEditorInformation(IEnumerable<EditorInformation> editors) {
			Editors = editors.ToArray();
		}

		/// <summary>
		/// Parameterless constructor, needed by DataContract deserialization.
		/// </summary>
		public ObjectEditorInformation() {
		}
	}
}
