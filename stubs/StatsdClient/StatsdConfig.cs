// Stand-in for StatsdClient (not served): where DogStatsd sends its metrics and the prefix of their names.
namespace StatsdClient
{
	public class StatsdConfig
	{
		public const int DefaultStatsdPort = 8125;

		public string StatsdServerName { get; set; }

		public int StatsdPort { get; set; }

		/// <summary>
		/// Put before every metric name, with a dot between.
		/// </summary>
		public string Prefix { get; set; }
	}
}
