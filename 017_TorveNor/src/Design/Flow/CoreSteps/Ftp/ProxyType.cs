/*
 * Proxy kinds with fixed values 0 to 7; declaration order does not matter.
 */
namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
    public enum ProxyType
    {
        None = 0,
        HttpConnect = 4,
        Socks4a = 2,
        Socks4 = 1,
        Socks5 = 3,
        FtpOpen = 7,
        FtpSite = 5,
        FtpUser = 6,
    }
}
