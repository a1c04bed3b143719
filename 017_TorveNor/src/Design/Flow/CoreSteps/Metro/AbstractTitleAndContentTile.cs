using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.Metro
{
	/// <summary>
	/// Base for tile contents made of a title and one block of content below it; the content is
	/// held by the subclass.
	/// </summary>
	[DataContract]
	[Writable]
	public abstract class AbstractTitleAndContentTile : AbstractTitledTile
	{
	}
}
