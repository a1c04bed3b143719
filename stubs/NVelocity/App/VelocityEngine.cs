// Stand-in for NVelocity (not served): the engine that loads, evaluates and merges templates.
using System;
using System.Collections.Generic;
using System.IO;
using NVelocity.Context;
using NVelocity.Runtime;
using NVelocity.Runtime.Parser;

namespace NVelocity.App
{
	public class VelocityEngine
	{
		private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		private TemplateLoader loader;

		public VelocityEngine()
		{
		}

		public void SetProperty(string key, object value)
		{
			properties[key] = value;
			loader = null;
		}

		public object GetProperty(string key)
		{
			object value;
			return properties.TryGetValue(key, out value) ? value : null;
		}

		public void Init()
		{
			// Only the file loader path and its cache flag are read here, so other properties are
			// stored but change nothing in this stub, unlike NVelocity, which also applies
			// settings such as the input encoding.
			object path = GetProperty(RuntimeConstants.FILE_RESOURCE_LOADER_PATH);
			object cache = GetProperty(RuntimeConstants.FILE_RESOURCE_LOADER_CACHE);
			loader = new TemplateLoader(path == null ? null : path.ToString(),
				cache != null && string.Equals(cache.ToString(), "true", StringComparison.OrdinalIgnoreCase));
		}

		private TemplateLoader Loader
		{
			get
			{
				if (loader == null)
					Init();
				return loader;
			}
		}

		public Template GetTemplate(string name)
		{
			return Loader.GetTemplate(name, null);
		}

		public Template GetTemplate(string name, string encoding)
		{
			return Loader.GetTemplate(name, encoding);
		}

		public bool MergeTemplate(string templateName, string encoding, IContext context, TextWriter writer)
		{
			Template template = Loader.GetTemplate(templateName, encoding);
			template.Merge(context, writer);
			return true;
		}

		public bool MergeTemplate(string templateName, IContext context, TextWriter writer)
		{
			return MergeTemplate(templateName, null, context, writer);
		}

		public bool Evaluate(IContext context, TextWriter writer, string logTag, string inString)
		{
			Template template = new Template(logTag, inString ?? string.Empty, Loader);
			template.Merge(context, writer);
			return true;
		}

		public bool Evaluate(IContext context, TextWriter writer, string logTag, TextReader reader)
		{
			return Evaluate(context, writer, logTag, reader.ReadToEnd());
		}

		public bool Evaluate(IContext context, TextWriter writer, string logTag, Stream instream)
		{
			using (StreamReader reader = new StreamReader(instream))
				return Evaluate(context, writer, logTag, reader.ReadToEnd());
		}
	}
}
