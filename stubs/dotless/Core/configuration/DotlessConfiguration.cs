// Stand-in for dotless (not served): the compile settings. There is no cache and no web host here, so
// CacheEnabled and Web only keep their values; Logger is the ILogger type the engine creates.
using System;

namespace dotless.Core.configuration
{
	public class DotlessConfiguration
	{
		public DotlessConfiguration()
		{
			CacheEnabled = true;
		}

		public DotlessConfiguration(DotlessConfiguration config)
		{
			MinifyOutput = config.MinifyOutput;
			CacheEnabled = config.CacheEnabled;
			Web = config.Web;
			Logger = config.Logger;
		}

		public bool MinifyOutput { get; set; }
		public bool CacheEnabled { get; set; }
		public bool Web { get; set; }
		public Type Logger { get; set; }
	}
}
