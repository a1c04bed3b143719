/*
 * Holds enums for service hosting and install settings. Members without explicit values are
 * numbered from 0 in declaration order, so reordering them changes their numbers, and the default
 * value is always the first member.
 */
namespace TorveNor.ServiceLayer.Services.ServiceManagement
{
    public enum BasicHttpSecurityType
    {
        None,
        Transport,
        Message,
        TransportWithMessageCredential,
        TransportCredentialOnly
    }

    /// <summary>
    /// NetTCP is 0 and therefore the default binding value.
    /// </summary>
    public enum BindingType
    {
        NetTCP,
        NetNamedPipe,
        BasicHTTPS,
        BasicHTTP,
        WSHTTPS,
        WSHTTP,
        WebHTTP
    }

    public enum ComponentType
    {
        FormComponent,
        PageComponent,
        SilverPart
    }

    public enum CredentialType
    {
        Login,
        UserIdPwd,
        NamedSession,
        Guest,
        AuthId,
        SessionId
    }

    /// <summary>
    /// Values here are explicit and not in declaration order: JSProxies is 9 but is listed before 7
    /// and 8, and no member has 1, so (InstallType)1 is a valid value with no name.
    /// </summary>
    public enum InstallType
    {
        Service = 0,
        WebLibrary = 2,
        WebPages = 3,
        SilverLightLibrary = 4,
        CliLibrary = 5,
        AgentLibrary = 6,
        JSProxies = 9,
        DotNetFramework = 7,
        SilverlightFramework = 8
    }

    public enum NetNamedPipeSecurityType
    {
        None,
        Transport
    }

    public enum SecurityType
    {
        None,
        Transport,
        Message,
        TransportWithMessageCredential
    }
}
