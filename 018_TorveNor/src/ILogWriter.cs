using TorveNor.Design.Properties;
using TorveNor.Mapping;
using TorveNor.Design.Flow.Runtime;

namespace TorveNor
{
	/// <summary>
    /// Writes log events that are in the LogData format.
	/// </summary>
    public interface ILogWriter
	{
		/// <summary>
		/// Writes log events.
		/// </summary>
		void Write(LogData obj);
	}
}
