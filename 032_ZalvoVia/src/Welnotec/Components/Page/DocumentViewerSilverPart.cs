/*
 * Configuration part holding a single document id, stored as a writable value and notifying on
 * every set, including an unchanged value.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;

namespace Welnotec.Components.Page
{
	public class DocumentViewerSilverPart : SilverPart
	{
		#region Properties
		
		string documentId ;
		
		/// <summary>
		/// DocumentId
		/// </summary>
		[WritableValue]
		[PropertyClassification( 11, "Document Id", "Common Properties")]
		public string DocumentId { get { return documentId; } set { this.documentId = value; OnPropertyChanged("DocumentId");   } }
		
		#endregion
	}

}
