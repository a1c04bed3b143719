// Stand-in for dotnet-svcutil: reads a WSDL (document/literal, wrapped operations of simple XSD types) and
// writes a WCF client: the service contract, and a ClientBase client with its EndpointConfiguration.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;

namespace DotnetSvcutil
{
	public static class Program
	{
		private static readonly XNamespace Wsdl = "http://schemas.xmlsoap.org/wsdl/";
		private static readonly XNamespace Soap = "http://schemas.xmlsoap.org/wsdl/soap/";
		private static readonly XNamespace Xsd = "http://www.w3.org/2001/XMLSchema";

		private static readonly Dictionary<string, string> SimpleTypes = new Dictionary<string, string>
		{
			{ "string", "string" }, { "int", "int" }, { "long", "long" }, { "short", "short" }, { "boolean", "bool" },
			{ "double", "double" }, { "float", "float" }, { "decimal", "decimal" }, { "dateTime", "System.DateTime" },
			{ "base64Binary", "byte[]" }, { "unsignedByte", "byte" }, { "guid", "System.Guid" }
		};

		/// <summary>
		/// Arguments as the tool takes them: -n *,Namespace; -d output folder; -o output file; -syn (no
		/// System.Web.Services types, always the case here); and the WSDL's URL or file:// path.
		/// </summary>
		public static int Main(string[] args)
		{
			// The output folder defaults to the current one, whereas dotnet-svcutil writes to a
			// ServiceReference folder; only -n, -d and -o are read, and other flags, -syn among
			// them, are skipped.
			string codeNamespace = "ServiceReference", directory = ".", output = "Reference.cs", source = null;
			for (int i = 0; i < args.Length; i++)
			{
				if (args[i] == "-n")
					codeNamespace = args[++i].Substring(args[i].IndexOf(',') + 1);
				else if (args[i] == "-d")
					directory = args[++i];
				else if (args[i] == "-o")
					output = args[++i];
				else if (!args[i].StartsWith("-"))
					source = args[i];
			}
			try
			{
				string code = Generate(XDocument.Parse(Read(source)), codeNamespace);
				Directory.CreateDirectory(directory);
				File.WriteAllText(Path.Combine(directory, output), code);
				Console.WriteLine("Generated " + Path.Combine(directory, output));
				return 0;
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("Error: " + e.Message);
				return 1;
			}
		}

		private static string Read(string source)
		{
			if (source == null)
				throw new ArgumentException("No WSDL given.");
			if (source.StartsWith("file://"))
				return File.ReadAllText(Uri.UnescapeDataString(source.Substring("file://".Length)));
			using (HttpClient client = new HttpClient())
				return client.GetStringAsync(source).GetAwaiter().GetResult();
		}

		private static string Generate(XDocument wsdl, string codeNamespace)
		{
			XElement definitions = wsdl.Root;
			string targetNamespace = (string)definitions.Attribute("targetNamespace");
			Dictionary<string, XElement> elements = definitions.Descendants(Xsd + "schema").SelectMany(s => s.Elements(Xsd + "element"))
				.GroupBy(e => (string)e.Attribute("name")).ToDictionary(g => g.Key, g => g.First());
			Dictionary<string, XElement> messages = definitions.Elements(Wsdl + "message").ToDictionary(m => (string)m.Attribute("name"));
			XElement port = definitions.Elements(Wsdl + "service").Elements(Wsdl + "port").FirstOrDefault(p => p.Element(Soap + "address") != null)
				?? throw new InvalidOperationException("The WSDL has no SOAP port.");
			XElement binding = definitions.Elements(Wsdl + "binding").First(b => (string)b.Attribute("name") == LocalName((string)port.Attribute("binding")));
			XElement portType = definitions.Elements(Wsdl + "portType").First(p => (string)p.Attribute("name") == LocalName((string)binding.Attribute("type")));
			string contract = portType.Attribute("name").Value;
			string client = (contract.Length > 1 && contract[0] == 'I' && char.IsUpper(contract[1]) ? contract.Substring(1) : contract) + "Client";
			string endpoint = (string)port.Attribute("name");

			StringBuilder code = new StringBuilder();
			code.AppendLine("namespace " + codeNamespace);
			code.AppendLine("{");
			code.AppendLine("    [System.ServiceModel.ServiceContractAttribute(Namespace=\"" + targetNamespace + "\", ConfigurationName=\"" + codeNamespace + "." + contract + "\")]");
			code.AppendLine("    public interface " + contract);
			code.AppendLine("    {");
			List<string> clientMethods = new List<string>();
			foreach (XElement operation in portType.Elements(Wsdl + "operation"))
			{
				string name = (string)operation.Attribute("name");
				string action = (string)binding.Elements(Wsdl + "operation").First(o => (string)o.Attribute("name") == name).Element(Soap + "operation")?.Attribute("soapAction") ?? "";
				List<(string Name, string Type)> inputs = Fields(elements, messages, operation.Element(Wsdl + "input"));
				List<(string Name, string Type)> outputs = Fields(elements, messages, operation.Element(Wsdl + "output"));
				string returnType = outputs.Count == 0 ? "void" : outputs[0].Type;
				string parameters = string.Join(", ", inputs.Select(i => i.Type + " " + i.Name));
				code.AppendLine("        [System.ServiceModel.OperationContractAttribute(Action=\"" + action + "\", ReplyAction=\"*\")]");
				if (outputs.Count > 0)
					code.AppendLine("        [return: System.ServiceModel.MessageParameterAttribute(Name=\"" + outputs[0].Name + "\")]");
				// Each operation gets only a synchronous method, in both the contract and the
				// client, whereas dotnet-svcutil writes Task-returning async methods and adds
				// synchronous ones only with -syn.
				code.AppendLine("        " + returnType + " " + name + "(" + parameters + ");");
				clientMethods.Add("        public " + returnType + " " + name + "(" + parameters + ")\n        {\n            " + (returnType == "void" ? "" : "return ")
					+ "base.Channel." + name + "(" + string.Join(", ", inputs.Select(i => i.Name)) + ");\n        }");
			}
			code.AppendLine("    }");
			code.AppendLine("    public partial class " + client + " : System.ServiceModel.ClientBase<" + contract + ">, " + contract);
			code.AppendLine("    {");
			code.AppendLine("        public enum EndpointConfiguration\n        {\n            " + endpoint + ",\n        }");
			code.AppendLine("        public " + client + "(EndpointConfiguration endpointConfiguration) : base(GetBindingForEndpoint(endpointConfiguration), GetEndpointAddress(endpointConfiguration))\n        {\n        }");
			code.AppendLine("        public " + client + "(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : base(binding, remoteAddress)\n        {\n        }");
			code.AppendLine(string.Join("\n", clientMethods));
			string address = port.Element(Soap + "address").Attribute("location").Value;
			string security = address.StartsWith("https:") ? "System.ServiceModel.BasicHttpSecurityMode.Transport" : "System.ServiceModel.BasicHttpSecurityMode.None";
			// The binding sets only the security mode, MaxReceivedMessageSize and AllowCookies,
			// and ignores endpointConfiguration; dotnet-svcutil's generated binding also sets
			// MaxBufferSize and ReaderQuotas and throws for an unknown endpoint configuration.
			code.AppendLine("        private static System.ServiceModel.Channels.Binding GetBindingForEndpoint(EndpointConfiguration endpointConfiguration)\n        {\n            return new System.ServiceModel.BasicHttpBinding("
				+ security + ") { MaxReceivedMessageSize = int.MaxValue, AllowCookies = true };\n        }");
			code.AppendLine("        private static System.ServiceModel.EndpointAddress GetEndpointAddress(EndpointConfiguration endpointConfiguration)\n        {\n            return new System.ServiceModel.EndpointAddress(\"" + address + "\");\n        }");
			code.AppendLine("    }");
			code.AppendLine("}");
			return code.ToString();
		}

		/// <summary>
		/// The fields of a wrapped operation's message: the children of its part's element.
		/// </summary>
		private static List<(string Name, string Type)> Fields(Dictionary<string, XElement> elements, Dictionary<string, XElement> messages, XElement io)
		{
			XElement part = messages[LocalName((string)io.Attribute("message"))].Element(Wsdl + "part");
			XElement element = elements[LocalName((string)part.Attribute("element"))];
			return element.Descendants(Xsd + "element").Select(e =>
			{
				string type = LocalName((string)e.Attribute("type"));
				// A type that is not a simple XSD type stops generation here, whereas
				// dotnet-svcutil writes classes for complex types.
				if (!SimpleTypes.ContainsKey(type))
					throw new NotSupportedException("Type '" + type + "' of '" + e.Attribute("name").Value + "' is not a simple XSD type.");
				bool nullable = (string)e.Attribute("nillable") == "true" && SimpleTypes[type] != "string" && SimpleTypes[type] != "byte[]";
				return ((string)e.Attribute("name"), SimpleTypes[type] + (nullable ? "?" : ""));
			}).ToList();
		}

		private static string LocalName(string qualified)
		{
			return qualified == null ? null : qualified.Substring(qualified.IndexOf(':') + 1);
		}
	}
}
