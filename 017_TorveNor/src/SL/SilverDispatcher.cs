namespace TorveNor.SL
{
    /// <summary>
    /// Tells whether the calling thread is the user interface thread. The server process has no
    /// user interface thread, so no thread of it is one.
    /// </summary>
    public static class SilverDispatcher
    {
        public static bool IsOnUIThread
        {
            get { return false; }
        }
    }
}
