// Stand-in for dotless (not served): makes the engine for a configuration, with a new instance of the
// configuration's Logger type (if set) for its messages.
using System;
using dotless.Core.configuration;
using dotless.Core.Loggers;

namespace dotless.Core
{
	public class EngineFactory
	{
		public EngineFactory(DotlessConfiguration configuration)
		{
			Configuration = configuration;
		}

		public DotlessConfiguration Configuration { get; set; }

		public ILessEngine GetEngine()
		{
			ILogger logger = Configuration.Logger == null ? null : (ILogger)Activator.CreateInstance(Configuration.Logger);
			return new LessEngine(Configuration.MinifyOutput, logger);
		}
	}
}
