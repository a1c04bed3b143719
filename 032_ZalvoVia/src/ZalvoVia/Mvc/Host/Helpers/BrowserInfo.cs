/*
 * Pairs a Browser value with its version number as a double.
 */
namespace ZalvoVia.Mvc.Host.Helpers
{
	public  class BrowserInfo
	{
		public Browser Browser { get; set; }
		public double Version { get; set; }
	}
}
