using System;

namespace ZalvoVia.Mvc.Host.Helpers
{
	/// <summary>
	/// Helpers shared by the portal models and the form components.
	/// </summary>
	public static class Helpers
	{
		/// <summary>
		/// A new unique id that is valid as an HTML element id: it starts with a letter.
		/// </summary>
		public static string GenerateDomElementId()
		{
			return "id" + Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// True while the platform's unit test runner runs a test.
		/// </summary>
		public static bool IsUnitTesting()
		{
			return TorveNor.Design.Flow.FlowEngine.IsUnitTesting();
		}
	}
}
