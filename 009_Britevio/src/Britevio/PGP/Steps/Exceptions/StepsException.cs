/*
 * Defines the exception types the PGP steps throw. Each class that overrides Message returns fixed
 * text, so any message passed to the StepsException(string) constructor is not what callers read
 * from those types.
 */
using System;

namespace Britevio.PGP.Steps.Exceptions
{
    public class FileIsEncryptedStepsException : StepsException
    {
        public override string Message
        {
            get
            {
                return "The supplied data is not only signed but also encrypted. Can't decrypt";
            }
        }

    }

    public class StepsException : Exception
    {
        public StepsException() : base() { }
        public StepsException(string message) : base(message) { }
    }

    /// <summary>
    /// It has only the implicit parameterless constructor, so it carries the default Exception
    /// message.
    /// </summary>
    class VerifyStepsException : StepsException
    {

    }

    public class WrongPasswordStepsException : StepsException
    {
        public override string Message
        {
            get
            {
                return "Wrong Password";
            }
        }

    }

    public class WrongPrivateKeyStepsException : StepsException
    {
        public override string Message
        {
            get
            {
                return "Wrong private key";
            }
        }

    }

    public class WrongPublicKeyStepsException : StepsException
    {
        public override string Message
        {
            get
            {
                return "Wrong public key";
            }
        }

    }

}
