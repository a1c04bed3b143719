/*
 * Defines the security exception family, in which each subclass passes a fixed numeric error code
 * in the 30000 range to SecurityException. SecurityException prefixes every message with
 * "[SecurityException]" before handing it to FrameworkException. Each subclass's parameterless
 * constructor uses its own full type name as the message, and LicenceExpiredException stands apart
 * as a plain System.Exception.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer 
{
    public abstract class SecurityException : FrameworkException
    {
        private const string SECURITY_EXCEPTION = "[SecurityException]";

        /// <summary>
        /// This constructor passes no code or message, so the "[SecurityException]" prefix is not
        /// applied.
        /// </summary>
        protected SecurityException() : base()
        {

        }

        /// <summary>
        /// With only a code, the message falls back to SecurityException's full type name.
        /// </summary>
        protected SecurityException( int errorCode )
            : this( errorCode, typeof ( SecurityException ).FullName )
        {

        }

        /// <summary>
        /// For example, a message "x" is passed on as "[SecurityException] x".
        /// </summary>
        protected SecurityException( int errorCode, string message )
            : base( errorCode, SECURITY_EXCEPTION + " " + message )
        {
        }
        
    }

    // 30000 represents the security exception code..
    public class NullContextException : SecurityException 
    {
        public NullContextException() : this( typeof ( NullContextException ).FullName )
        {
        }

        public NullContextException( string message )
            : base( 30000, message )
        {
        }
    }

    public class InvalidUserAndPasswordException : SecurityException 
    {
        /// <summary>
        /// No constructor sets this, so callers fill it with an object initializer.
        /// </summary>
        public string UserID {get; set;}

        public InvalidUserAndPasswordException() : this ( typeof( InvalidUserAndPasswordException).FullName )
        {
        }

        public InvalidUserAndPasswordException( string message )
            : base( 30002, message )
        {
        }
    }

    public class InvalidUserSessionException : SecurityException 
    {
        /// <summary>
        /// Set by callers after construction, as with UserID above.
        /// </summary>
        public string SessionID {get; set;}

        public InvalidUserSessionException() : this ( typeof( InvalidUserSessionException).FullName )
        {
        }

        public InvalidUserSessionException( string message )
            : base( 30003, message )
        {
        }
    }

    // This exception is thrown if a user has no rights
    public class UserNotAuthorizedException : SecurityException 
    {
        public UserNotAuthorizedException() : this ( typeof(UserNotAuthorizedException).FullName )
        {
        }

        public UserNotAuthorizedException( string message )
            : base( 30001, message )
        {
        }
    }

    // This exception is thrown when the User must change password to pass authentication.
    public class UserMustChangePassword : SecurityException
    {
        /// <summary>
        /// Its code 30110 lies outside the 30000–30003 run used by the other subclasses.
        /// </summary>
        public UserMustChangePassword() : this(typeof(UserMustChangePassword).FullName)
        {
        }

        public UserMustChangePassword(string message)
           : base(30110, message)
        {
        }
    }

    /// <summary>
    /// Derives directly from System.Exception, so it carries no error code or prefix and is not
    /// caught as a SecurityException.
    /// </summary>
    public class LicenceExpiredException : System.Exception 
    {
        public LicenceExpiredException( string message ) :base (message )
        {	
        }
    }
}
