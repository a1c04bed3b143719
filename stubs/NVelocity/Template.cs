// Stand-in for NVelocity (not served): a parsed template.
using System.IO;
using NVelocity.Context;
using NVelocity.Runtime.Parser;

namespace NVelocity
{
	public class Template
	{
		internal readonly TemplateNode root;
		private readonly TemplateLoader loader;

		internal Template(string name, string text, TemplateLoader loader)
		{
			this.Name = name;
			this.loader = loader;
			// The stub parses at construction, whereas NVelocity's Template parses in Process().
			this.root = new TemplateParser(text, name).Parse();
		}

		public string Name { get; private set; }

		public void Merge(IContext context, TextWriter writer)
		{
			new TemplateRenderer(context, loader).Render(root, writer);
		}
	}
}
