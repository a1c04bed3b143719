using Scripting;
using Xunit;

namespace Modules.Tests
{
	/// <summary>
	/// The scripting module's inline script step: its C# method is compiled and run with the flow's
	/// inputs; code that does not compile gives the step no method.
	/// </summary>
	public class ScriptingTests
	{
		[Fact]
		public void AScriptStepCompilesAndRunsItsMethodWithTheInputs()
		{
			ScriptStep step = new ScriptStep { ScriptCode = "public string Greet(string name, int times) { return string.Concat(System.Linq.Enumerable.Repeat(\"hello \" + name + \";\", times)); }" };

			Assert.Equal(new[] { "name", "times" }, System.Array.ConvertAll(step.InputData, d => d.Name));
			Assert.Equal("hello Ada;hello Ada;", ModuleStep.Run(step, ("name", "Ada"), ("times", 2)));

			step.ScriptCode = "public int Broken() { return \"text\"; }";
			Assert.Null(step.GetMethodInfo());
		}
	}
}
