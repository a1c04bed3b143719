/*
 * Exception whose message-taking constructors put a fixed bracketed tag in front of the given
 * message, with or without an inner exception; the parameterless constructor adds no tag.
 */
using System;

namespace TorveNor.Design.Flow
{
    public class ContinueNotAllowedException : Exception
    {
        private const string FLOW_RESTART_NOT_ALLOWED = "[ContinueNotAllowedException] ";
        public ContinueNotAllowedException()
            : base()
        {

        }

        public ContinueNotAllowedException(string message)
            : base(FLOW_RESTART_NOT_ALLOWED + message)
        {

        }

        public ContinueNotAllowedException(string message, Exception innerException)
            : base(FLOW_RESTART_NOT_ALLOWED + message, innerException)
        {

        }

    }
}
