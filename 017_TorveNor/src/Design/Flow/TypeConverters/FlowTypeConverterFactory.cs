/*
 * Singleton registry that maps native types to flow handler converters; its private constructor
 * registers the converter for XmlNode, so lookups for XmlNode return an XmlNodeTypeConverter.
 */
using TorveNor;
using System.Xml;

namespace TorveNor.Design.Flow.TypeConverters
{	
	public class FlowTypeConverterFactory : RegistrationBase<IFlowHandlerTypeConverter>
	{
		private static Log log = new Log(typeof(FlowTypeConverterFactory));
		private static FlowTypeConverterFactory instance = new FlowTypeConverterFactory();

		public static FlowTypeConverterFactory Instance => instance;

		private FlowTypeConverterFactory()
		{
			RegisterObjectForType(typeof(XmlNode), new XmlNodeTypeConverter());
		}
	}
}
