using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// Base for tile contents shown under a title.
	/// </summary>
	[DataContract]
	[Writable]
	public abstract class AbstractTitledTile : AbstractTileReturn
	{
		private string title;
		[DataMember, WritableValue]
		public string Title { get => title; set => title = value; }
	}
}
