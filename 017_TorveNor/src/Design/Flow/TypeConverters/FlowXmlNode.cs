using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Xml;

namespace TorveNor.Design.Flow.TypeConverters
{
	[Writable]
	[AutoRegisterNativeType]
	public class FlowXmlNode
	{
		private XmlNode xmlNode;

		public FlowXmlNode()
		{
		}

		public FlowXmlNode(XmlNode node)
		{
			this.xmlNode = node;
			// The whole element, with its own tag and attributes, is kept as OuterXml.
			this.XmlContent = xmlNode.OuterXml;
		}

		[WritableValue]
		public string XmlContent { get; set; }

		/// <summary>
		/// Not filled in by the parameterless constructor, so it is null after a stored instance is
		/// rebuilt.
		/// </summary>
		[WritableValue]
		internal XmlNode XmlNode => xmlNode;
	}
}
