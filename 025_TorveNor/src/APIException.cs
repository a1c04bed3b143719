/*
 * Builds exceptions whose message packs the status code and reason, e.g. 404 and "Gone" give
 * "[APIException|~|404|~|]Gone".
 */
using System;

namespace TorveNor
{
    public class APIException : Exception
    {
        /* All messages in this exception need to start with the following text */
        protected const string API_EXCEPTION_FORMAT = "[APIException|~|{0}|~|]{1}";

        public APIException(string reason, int statusCode) : base(String.Format(API_EXCEPTION_FORMAT, statusCode, reason))
        {
        }
    }
}
