/*
 * Assertion helpers that throw a LoggedException, so a debug entry is written, when a condition is
 * false; the second overload adds " : " and the caller's message after the translated text.
 */
using TorveNor.Utilities;

namespace TorveNor
{
    public class XAssert
    {
        public static void assertTrue(bool condition)
        {
            if (!condition)
            {
                throw new LoggedException(Translation.Translate("assertion failed"));
            }
        }

        public static void assertTrue(string message, bool condition)
        {
            if (!condition)
            {
                throw new LoggedException(Translation.Translate("assertion failed") + " : " + message);
            }
        }
    }
}
