namespace TorveNor
{
	/// <summary>
	/// Provides the ability to write the specified LogData.
	/// </summary>
	public interface ILogWriter
	{
		/// <summary>
		/// Writes an LogData to the log file.
		/// </summary>
		/// <param name="obj">The object to log.</param>
		void Write( LogData obj );
	}
}
