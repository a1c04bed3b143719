namespace TorveNor.ServiceLayer
{
    /// <summary>
    /// Startup phases, listed in declared order.
    /// </summary>
    public enum InitializablePhase
    {
        SystemBoot,
        ImportComplete,
        ApplicationBoot,
        Granular,
        Boot,
        Now,
        Immediately,
        Configuration,
        Services,
        PostServices,
        PreApplication,
        Application,
        AfterApplicationStart,
        PostRuntimeInit,
        PostStartAsync
    }

    public enum InitializableHost
    {
        Control,
        Host,
        User,
        Unmanaged,
        Everywhere,
        Zalvovex,
        StudioApplication,
        ConfigurationTool,
        WelnoNo,
        ZalvoVia,
        ZalvoViaAdmin,
        ZalvoViaSite,
        ZalvoViaSiteConfiguration,
        Designer,
        WebServer,
        ServiceHost,
        ChildService,
        DevWorker,
        Other,
        API,
        PublicWorkflow,
        WorkflowGeneral,
        DecisionsGeneralServer,
        DecisionsSystemProcess,
        StandaloneExecutable,
        Unknown
    }
}
