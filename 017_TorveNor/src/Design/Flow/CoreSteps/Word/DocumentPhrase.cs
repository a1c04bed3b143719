using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.Word
{
	/// <summary>
	/// This type is used in the replace text steps to set the data that
	/// will be used to replace a bookmark or token. 
	/// </summary>
	[DataContract]
	[Writable]
	public class DocumentPhrase
	{
		/// <summary>
		/// Both fields are persisted by the configuration store and by data contract serialization
		/// through the properties.
		/// </summary>
		[WritableValue]
		string name;

		[WritableValue]
		string text;

		/// <summary>
		/// Gets or sets the name of the bookmark or token.  The name must 
		/// exactly match (case sensitive) the bookmark name or token.
		/// </summary>
		[DataMember]
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// Gets or sets the text that will be used to replace the bookmark
		/// or token.
		/// </summary>
		[DataMember]
		public string Text
		{
			get { return text; }
			set { text = value; }
		}

		/// <summary>
		/// Returns the name and text of the phrase when it is converted
		/// to a string.
		/// </summary>
		public override string ToString()
		{
			// Null parts print as "(null)", so a phrase with neither set shows "(null) : (null)".
			return (name ?? "(null)") + " : " + (text ?? "(null)");
		}
	}
}
