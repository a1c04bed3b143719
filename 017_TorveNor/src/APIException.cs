using System;
using TorveNor.Design.Flow;

namespace TorveNor
{
    /// <summary>
    /// This exception can be used to return specific status codes when executing a module
    /// Most notably this can be used through the REST to return an http status code
    /// </summary>
    public class APIException : NonCatchableFlowException
    {
        /// <summary>
        /// Example: reason "Not found" with status 404 gives "[APIException|~|404|~|]Not found".
        /// </summary>
        protected const string API_EXCEPTION_FORMAT = "[APIException|~|{0}|~|]{1}";

        /// <summary>
        /// StatusCode and ErrorMessage keep the raw values, unlike the formatted base message.
        /// </summary>
        public APIException(string reason, int statusCode) : base( String.Format(API_EXCEPTION_FORMAT, statusCode, reason) ) 
        {
            StatusCode = statusCode;
            ErrorMessage = reason;
        }

        public int StatusCode {get;set;}
        public string ErrorMessage {get;set;}
    }
}
