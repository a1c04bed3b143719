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
			// Inner content is kept when present, so the element's own tag and attributes are
			// dropped; only an empty node keeps its OuterXml.
			this.XmlContent = string.IsNullOrEmpty(xmlNode.InnerXml) ? xmlNode.OuterXml : xmlNode.InnerXml;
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
