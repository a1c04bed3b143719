/*
 * Shared enumerations for the asymmetric cryptography type, break severity and business rule
 * exception level, each numbered from zero by default.
 */
namespace TorveNor
{
    #region enums

    public enum AsymetricalCryptographyTypes
    {
        RSA
    }
	
	public enum BreakLevel
	{
		Warning,
		Fatal,
		Ignored
	}

    public enum BusinessRuleExceptionLevel
    {
        Error,
        Warning,
        Info
    }
    #endregion
}
