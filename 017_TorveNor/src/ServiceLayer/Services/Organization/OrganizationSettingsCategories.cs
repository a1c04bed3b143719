namespace TorveNor.ServiceLayer.Services.Organization
{
    /// <summary>
    /// Property categories of the organization's contact entities, in the order they are shown.
    /// </summary>
    public enum OrganizationSettingsCategories
    {
        EmailAddressInformation,
        ContactInformation
    }
}
