// Stand-in for NVelocity (not served): finds template files under the engine's resource paths.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;

namespace NVelocity.Runtime.Parser
{
	internal class TemplateLoader
	{
		private readonly string[] paths;
		private readonly bool cache;
		private readonly ConcurrentDictionary<string, Template> templates = new ConcurrentDictionary<string, Template>();

		internal TemplateLoader(string path, bool cache)
		{
			this.paths = string.IsNullOrEmpty(path)
				? new[] { Directory.GetCurrentDirectory() }
				: path.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
			this.cache = cache;
		}

		internal string ReadResource(string name, string encoding)
		{
			foreach (string dir in paths)
			{
				string file = Path.Combine(dir, name);
				if (File.Exists(file))
				{
					Encoding enc = string.IsNullOrEmpty(encoding) ? Encoding.UTF8 : Encoding.GetEncoding(encoding);
					return File.ReadAllText(file, enc);
				}
			}
			// A template that is not found throws FileNotFoundException in this stub, where
			// NVelocity throws its ResourceNotFoundException.
			throw new FileNotFoundException("Unable to find resource '" + name + "'", name);
		}

		internal Template GetTemplate(string name, string encoding)
		{
			Template template;
			if (cache && templates.TryGetValue(name, out template))
				return template;
			template = new Template(name, ReadResource(name, encoding), this);
			if (cache)
				templates[name] = template;
			return template;
		}
	}
}
