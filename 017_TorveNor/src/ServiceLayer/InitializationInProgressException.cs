using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Thrown to a caller while the platform is still starting and its services cannot be used yet.
    /// </summary>
    public class InitializationInProgressException : SecurityException
    {
        public InitializationInProgressException() : this(typeof(InitializationInProgressException).FullName)
        {
        }

        public InitializationInProgressException(string message)
            : base(Constants.ERROR_INITIALIZATION_IN_PROGRESS, message)
        {
        }
    }
}
