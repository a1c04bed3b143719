namespace TorveNor.Utilities.RESTServices
{
    /// <summary>
    /// Base of the REST service clients: holds the base URL (including the instance name) that
    /// every method appends its "/API/..." path to.
    /// </summary>
    public abstract class BaseRestService
    {
        protected BaseRestService(string baseUrlWithInstanceName)
        {
            // The paths callers append start with a slash, so a trailing one is dropped here.
            ServiceBaseUrl = (baseUrlWithInstanceName ?? string.Empty).TrimEnd('/');
        }

        public string ServiceBaseUrl { get; protected set; }

        /// <summary>
        /// The base URL (with the instance name) of the clients made without one; the program
        /// that makes them sets it.
        /// </summary>
        public static string DefaultServiceBaseUrl { get; set; }
    }
}
