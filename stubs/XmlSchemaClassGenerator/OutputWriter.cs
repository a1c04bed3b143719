// Stand-in for XmlSchemaClassGenerator (not served): where the classes generated from a schema are written.
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;

namespace XmlSchemaClassGenerator
{
	public abstract class OutputWriter
	{
		/// <summary>
		/// Writes the classes of one generated namespace.
		/// </summary>
		public abstract void Write(CodeNamespace cn);

		/// <summary>
		/// C# source of the compile unit, written to the writer (which stays open).
		/// </summary>
		protected virtual void Write(TextWriter writer, CodeCompileUnit cu)
		{
			using (CSharpCodeProvider provider = new CSharpCodeProvider())
			{
				CodeGeneratorOptions options = new CodeGeneratorOptions { BracingStyle = "C", VerbatimOrder = true };
				provider.GenerateCodeFromCompileUnit(cu, writer, options);
			}
			writer.Flush();
		}
	}
}
