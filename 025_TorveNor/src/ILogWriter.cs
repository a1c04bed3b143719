/*
 * Sink that writes a single LogData entry per call.
 */
namespace TorveNor
{
    public interface ILogWriter
    {
        void Write(LogData obj);
    }
}
