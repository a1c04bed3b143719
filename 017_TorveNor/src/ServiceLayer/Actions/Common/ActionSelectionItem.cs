/*
 * A serializable pair of an id and display text for one selectable choice; the parameterless
 * constructor leaves both null, and the properties only read and write the backing fields.
 */
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Actions.Common
{
	[DataContract]
	public class ActionSelectionItem
	{
		public ActionSelectionItem()
		{

		}

		public ActionSelectionItem(string id, string displayText)
		{
			this.id = id;
			this.displayText = displayText;
		}

		private string id = null;
		[DataMember]
		public string Id
		{
			get
			{
				return this.id;
			}
			set
			{
				this.id = value;
			}
		}

		private string displayText = null;
		[DataMember]
		public string DisplayText
		{
			get
			{
				return this.displayText;
			}
			set
			{
				this.displayText = value;
			}
		}
	}
}
