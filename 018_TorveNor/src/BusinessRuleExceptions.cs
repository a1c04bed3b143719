/*
 * Enumerations grading business rule exceptions and the severity of breaks.
 */
namespace TorveNor
{
    public enum BusinessRuleExceptionLevel
    {
        Error,
        Warning,
        Info
    }

    public enum BreakLevel
    {
        Warning,
        Fatal
    }
}
