// Stand-in for the .NET Framework's WCF metadata exchange client (System.ServiceModel.Description; the served
// WCF client has none): fetches a service's metadata document with HTTP GET and, when asked, the documents it
// imports or includes (wsdl:import, xsd:import, xsd:include), read as WSDL service descriptions or XML schemas.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.Xml;
using System.Xml.Schema;

namespace System.ServiceModel.Description
{
	public enum MetadataExchangeClientMode
	{
		HttpGet
	}

	public class MetadataSection
	{
		public const string WsdlDialect = "http://schemas.xmlsoap.org/wsdl/";
		public const string XmlSchemaDialect = "http://www.w3.org/2001/XMLSchema";

		public MetadataSection()
		{
		}

		public MetadataSection(string dialect, string identifier, object metadata)
		{
			Dialect = dialect;
			Identifier = identifier;
			Metadata = metadata;
		}

		public string Dialect { get; set; }

		public string Identifier { get; set; }

		/// <summary>
		/// A System.Web.Services.Description.ServiceDescription, an XmlSchema, or the XmlElement of
		/// any other document.
		/// </summary>
		public object Metadata { get; set; }
	}

	public class MetadataSet
	{
		public Collection<MetadataSection> MetadataSections { get; } = new Collection<MetadataSection>();
	}

	public class MetadataExchangeClient
	{
		private readonly Uri address;
		private readonly MetadataExchangeClientMode mode;

		public MetadataExchangeClient(Uri address, MetadataExchangeClientMode mode)
		{
			if (address == null)
				throw new ArgumentNullException("address");
			this.address = address;
			this.mode = mode;
		}

		/// <summary>
		/// The binding is that of a metadata exchange endpoint; documents fetched with HTTP GET do
		/// not go through it.
		/// </summary>
		public MetadataExchangeClient(Binding mexBinding)
		{
			if (mexBinding == null)
				throw new ArgumentNullException("mexBinding");
		}

		public bool ResolveMetadataReferences { get; set; } = true;

		public int MaximumResolvedReferences { get; set; } = 10;

		public ICredentials HttpCredentials { get; set; }

		public MetadataSet GetMetadata()
		{
			if (address == null)
				throw new InvalidOperationException("No address was given to the metadata exchange client.");
			return GetMetadata(address, mode);
		}

		public MetadataSet GetMetadata(Uri address, MetadataExchangeClientMode mode)
		{
			if (address == null)
				throw new ArgumentNullException("address");

			MetadataSet set = new MetadataSet();
			HashSet<string> fetched = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			Queue<Uri> pending = new Queue<Uri>();
			pending.Enqueue(address);

			using (HttpClientHandler handler = new HttpClientHandler { Credentials = HttpCredentials })
			using (HttpClient http = new HttpClient(handler))
			{
				while (pending.Count > 0)
				{
					Uri next = pending.Dequeue();
					if (!fetched.Add(next.AbsoluteUri))
						continue;

					string text = http.GetStringAsync(next).GetAwaiter().GetResult();
					XmlDocument document = new XmlDocument { XmlResolver = null };
					document.LoadXml(text);
					set.MetadataSections.Add(ReadSection(document, next));

					if (!ResolveMetadataReferences)
						break;
					foreach (Uri reference in GetReferences(document, next))
					{
						if (fetched.Count + pending.Count > MaximumResolvedReferences)
							break;
						pending.Enqueue(reference);
					}
				}
			}
			return set;
		}

		private static MetadataSection ReadSection(XmlDocument document, Uri source)
		{
			XmlElement root = document.DocumentElement;
			string targetNamespace = root.GetAttribute("targetNamespace");
			if (root.LocalName == "definitions" && root.NamespaceURI == MetadataSection.WsdlDialect)
			{
				using (XmlReader reader = new XmlNodeReader(root))
					return new MetadataSection(MetadataSection.WsdlDialect, targetNamespace, System.Web.Services.Description.ServiceDescription.Read(reader));
			}
			if (root.LocalName == "schema" && root.NamespaceURI == MetadataSection.XmlSchemaDialect)
			{
				using (XmlReader reader = new XmlNodeReader(root))
				{
					XmlSchema schema = XmlSchema.Read(reader, null);
					schema.SourceUri = source.AbsoluteUri;
					return new MetadataSection(MetadataSection.XmlSchemaDialect, targetNamespace, schema);
				}
			}
			return new MetadataSection(root.NamespaceURI, targetNamespace, root);
		}

		/// <summary>
		/// The documents that wsdl:import, xsd:import and xsd:include elements point at, relative to
		/// the document's own address.
		/// </summary>
		private static IEnumerable<Uri> GetReferences(XmlDocument document, Uri source)
		{
			XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
			namespaces.AddNamespace("wsdl", MetadataSection.WsdlDialect);
			namespaces.AddNamespace("xsd", MetadataSection.XmlSchemaDialect);
			foreach (XmlAttribute location in document.SelectNodes("//wsdl:import/@location | //xsd:import/@schemaLocation | //xsd:include/@schemaLocation", namespaces))
			{
				Uri reference;
				if (!string.IsNullOrWhiteSpace(location.Value) && Uri.TryCreate(source, location.Value, out reference))
					yield return reference;
			}
		}
	}
}
