/*
 * Wraps an XmlNode in a FlowXmlNode and unwraps it again; ConvertBack reparses the stored
 * XmlContent into a new XmlDocument, so it returns a fresh element rather than the original node.
 */
using System;
using System.Xml;

namespace TorveNor.Design.Flow.TypeConverters
{
	public class XmlNodeTypeConverter : IFlowHandlerTypeConverter
	{
		public Type HandlerType => typeof(FlowXmlNode);
		
		public object ConvertToHandlerType(object valueToConvert)
		{
			if (valueToConvert == null)
				throw new ArgumentNullException("valueToConvert");

			XmlNode node = valueToConvert as XmlNode;
			if (!(valueToConvert is XmlNode))
			{
				throw new ArgumentException("Value is not type of XmlNode", "valueToConvert");
			}

			return new FlowXmlNode(node);
		}

		public object ConvertBack(object convertedValue)
		{
			if (convertedValue == null)
				throw new ArgumentNullException("convertedValue");

			FlowXmlNode node = convertedValue as FlowXmlNode;
			if (node == null)
			{
				throw new ArgumentException("Value is not type of FlowXmlNode", "convertedValue");
			}

			try
			{
				XmlDocument doc = new XmlDocument();
				// With no resolver, parsing does not fetch external DTDs or entities.
				doc.XmlResolver = null;
				doc.LoadXml(node.XmlContent);
				return doc.DocumentElement;
			}
			catch(Exception exc)
			{
				// Parse errors are rethrown as LoggedException, keeping the parser's message and
				// the inner exception.
				throw new LoggedException("The value cannot be converted to XmlNode: " + exc.Message, exc);
			}
			
		}
	}
}
