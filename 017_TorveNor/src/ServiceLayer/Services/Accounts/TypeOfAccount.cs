/*
 * Account holder kinds: Person, Organization, or Unknown.
 */
namespace TorveNor.ServiceLayer.Services.Accounts
{
    public enum TypeOfAccount
    {
        Person,
        Organization,
        Unknown
    }
}
