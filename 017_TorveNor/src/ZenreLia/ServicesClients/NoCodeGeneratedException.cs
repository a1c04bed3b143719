using System;

namespace ZenreLia.ServicesClients
{
    /// <summary>
    /// Thrown when the given assemblies hold no service contract or data type to write a client for.
    /// </summary>
    public class NoCodeGeneratedException : Exception
    {
        public NoCodeGeneratedException(string message) : base(message)
        {
        }
    }
}
