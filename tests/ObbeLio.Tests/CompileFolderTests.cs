using System.IO;
using ObbeLio;
using Xunit;

namespace ObbeLio.Tests
{
	public class CompileFolderTests
	{
		/// <summary>
		/// The compiler builds a folder of two C# files, one calling the other, into a library; with
		/// a call to a missing member, the result holds the compiler's message and names the file; a
		/// missing folder gives an error as well.
		/// </summary>
		[Fact]
		public void CompilesAFolderAndReturnsTheCompileError()
		{
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			File.WriteAllText(Path.Combine(dir, "Greeter.cs"), "namespace Sample { public class Greeter { public string Hello() { return Helper.Decorate(\"Hello\"); } } }");
			File.WriteAllText(Path.Combine(dir, "Helper.cs"), "namespace Sample { public static class Helper { public static string Decorate(string s) { return s; } } }");
			string[] references = { typeof(object).Assembly.Location };
			try
			{
				CompileResult ok = CodeCompiler.CompileFromDirectory(new CompileParameters(dir, Path.Combine(dir, "ok.dll"), false, references, "*.cs"));
				Assert.Null(ok.CompileError);
				Assert.True(File.Exists(Path.Combine(dir, "ok.dll")));

				File.WriteAllText(Path.Combine(dir, "Helper.cs"), "namespace Sample { public static class Helper { public static string Decorate(string s) { return s.Missing(); } } }");
				CompileResult failed = CodeCompiler.CompileFromDirectory(new CompileParameters(dir, Path.Combine(dir, "failed.dll"), false, references, "*.cs"));
				Assert.True(failed.CompileError.HasErrors);
				Assert.Contains("CS1061", failed.CompileError.ErrorsWithoutWarnings);
				Assert.Contains(Path.Combine(dir, "Helper.cs"), failed.CompileError.Files);

				// A folder that cannot be read is a failed build too, not a result without an error.
				CompileResult missing = CodeCompiler.CompileFromDirectory(new CompileParameters(Path.Combine(dir, "missing"), Path.Combine(dir, "missing.dll"), false, references, "*.cs"));
				Assert.True(missing.CompileError.HasErrors);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
