// Stand-in for dotless (not served): where the engine sends its messages.
namespace dotless.Core.Loggers
{
	public interface ILogger
	{
		void Error(string message);
	}
}
