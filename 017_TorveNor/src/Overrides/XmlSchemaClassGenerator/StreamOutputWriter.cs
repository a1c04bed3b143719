/*
 * Output writer that puts each generated namespace into its own compile unit and writes it to the
 * single StreamWriter given at construction.
 */
using System.CodeDom;
using System.IO;
using XmlSchemaClassGenerator;

namespace TorveNor.Overrides.XmlSchemaClassGenerator
{
	public class StreamOutputWriter : OutputWriter
	{
		readonly StreamWriter writer;

		public StreamOutputWriter(StreamWriter writer)
		{
			this.writer = writer;
		}

		public override void Write(CodeNamespace cn)
		{
			var cu = new CodeCompileUnit();
			cu.Namespaces.Add(cn);

			base.Write(writer, cu);
		}
	}
}
