/*
 * Holds the single process-wide password handler in a static slot that can be set only once.
 */
using System.Security.Cryptography;

namespace TorveNor.ServiceLayer.Utilities
{
    /// <summary>
    /// Registers a custom IPasswordHandler
    /// </summary>
    public class PasswordHandlerRegistry
    {
        /// <summary>
        /// This static field is shared by all callers, and the setter keeps it write-once.
        /// </summary>
        private static IPasswordHandler _passwordHandler;
        /// <summary>
        /// Gets or sets the Password Handler
        /// </summary>
        public static IPasswordHandler PasswordHandler
        {
            get
            {
                if (_passwordHandler != null)
                    return _passwordHandler;
                return null;
            }
            set
            {
                // Assigning null while the slot is empty leaves it empty, so a later non-null
                // assignment is still accepted.
                if (_passwordHandler == null)
                {
                    _passwordHandler = value;
                }
                else
                {
                    // The first non-null assignment wins, and any later assignment throws, even
                    // one that repeats the same handler or passes null.
                    throw new LoggedException($"You cannot register more than one password handler.  Attempt to register {value?.GetType().ToString() ?? "null"} failed.");
                }
            }
        }
    }
}
