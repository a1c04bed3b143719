// Stand-in for dotless (not served): the levels of the engine's messages.
namespace dotless.Core.Loggers
{
	public enum LogLevel
	{
		Debug,
		Info,
		Warn,
		Error
	}
}
