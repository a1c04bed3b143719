/*
 * Features that ILicensePolicy.IsAllowed can grant or refuse: designers, integrations, portals,
 * system tools, modules, clustering, multi-tenancy and HL7. Values are implicit from zero in
 * declaration order, so inserting a member renumbers every member after it.
 */
namespace TorveNor.LicensingCore
{
    public enum LicenseActions
    {
        RuleDesigner,
        FlowDesigner,
        PageDesigner,
        ReportDesigner,
        FormDesigner,
        TextMergeDesigner,
        IntegrateWithDatabase,
        IntegrateWithWebService,
        UseAgent,
        ActiveDirectoryLDAP,
        MobilePortal,
        TabletPortal,
        HtmlPortal,
        AdvancedSystemTools,
        CreateDataTypes,
        InstallModules,
        Clustering,
        MultiTenant,
        HL7
    }
}
