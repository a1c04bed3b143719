// Stand-in for Rebex (not served): the licence key holder; it only keeps the value, nothing reads it.
namespace Rebex
{
	public static class Licensing
	{
		public static string Key { get; set; }
	}
}
