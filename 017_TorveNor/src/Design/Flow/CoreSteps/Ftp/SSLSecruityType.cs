/*
 * SSL modes with fixed values; Secure is an alias equal to Explicit.
 */
namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
    public enum SSLSecruityType
    {
        Explicit = 2,
        Unsecure = 0,
        Implicit = 1,
        Secure = SSLSecruityType.Explicit
    }
}
