/*
 * Serializable help content for a toolbox item: short and long text, an external link with its
 * display name, an id, outcomes and input definitions.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Help;

namespace TorveNor.Design.Properties;

[DataContract]
public sealed class ToolboxHelpDisplayData
{
	public ToolboxHelpDisplayData()
	{
	}

	/// <summary>
	/// Fills only the text and link fields; IsEmpty, ToolboxHelpId, Outcomes and Inputs keep their
	/// defaults.
	/// </summary>
	internal ToolboxHelpDisplayData(string shortHelp, string longHelp, string urlToExternalHelp, string linkName)
	{
		ShortHelp = shortHelp;
		LongHelp = longHelp;
		UrlToExternalHelp = urlToExternalHelp;
		LinkName = linkName;
	}
	[DataMember]
	public bool IsEmpty { get; set; }
	[DataMember]
	public string ShortHelp { get; set; }
	[DataMember]
	public string LongHelp { get; set; }
	[DataMember]
	public string UrlToExternalHelp { get; set; }
	[DataMember]
	public string LinkName { get; set; }

	[DataMember]
	public string ToolboxHelpId { get; set; }
	[DataMember]
	public Help.Outcome[] Outcomes { get; set; }
	[DataMember]
	public Help.PropertyDefinition[] Inputs { get; set; }

}
