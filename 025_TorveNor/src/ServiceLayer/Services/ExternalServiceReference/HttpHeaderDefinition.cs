/*
 * Data-contract types for HTTP headers on service calls. HttpHeaderDefinition pairs a header name
 * with the name of the flow step variable that supplies its value. HttpHeader is a resolved name
 * and value pair of the kind ExternalServiceHelper.InvokeMethod adds to the outgoing request.
 */
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
	[DataContract]
	[Writable]
	[ValidationRules()]
	public class HttpHeaderDefinition
	{
		[DataMember]
		[WritableValue]
		[PropertyClassification(0, "Header Name", new string[] { "HTTP Header" })]
		[EmptyStringRule]
		public string HeaderName { get; set; }

		[DataMember]
		[WritableValue]
		[PropertyClassification(1, "Flow Step Variable Name", new string[] { "HTTP Header" })]
		[EmptyStringRule]
		public string VariableName { get; set; }

		public HttpHeaderDefinition()
		{
		}

		public HttpHeaderDefinition(string headerName, string variableName)
		{
			this.HeaderName = headerName;
			this.VariableName = variableName;
		}

		/// <summary>
		/// Shows the variable name in parentheses, e.g. "Accept (acceptVar)".
		/// </summary>
		public override string ToString()
		{
			return HeaderName + " (" + this.VariableName + ")";
		}

	}

	[DataContract]
	[Writable]
	public class HttpHeader
	{
		[DataMember]
		[WritableValue]
		public string Name { get; set; }

		[DataMember]
		[WritableValue]
		public string Value { get; set; }

		public HttpHeader()
		{
		}
		public HttpHeader(string name, string value)
		{
			this.Name = name;
			this.Value = value;
		}

		/// <summary>
		/// Joins name and value with a colon and no space, e.g. "Accept:text/xml".
		/// </summary>
		public override string ToString()
		{
			return Name + ":" + this.Value;
		}

	}
}
