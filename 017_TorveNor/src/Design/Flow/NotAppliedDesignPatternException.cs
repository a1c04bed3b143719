/*
 * Exception whose message names the element registration that has no Design Pattern applied.
 */
using System;

namespace TorveNor.Design.Flow
{
    class NotAppliedDesignPatternException : Exception
    {
        public NotAppliedDesignPatternException(string registrationId)
            : base($"Design Pattern is not applied on element registration with Id: {registrationId}")
        { }
    }
}
