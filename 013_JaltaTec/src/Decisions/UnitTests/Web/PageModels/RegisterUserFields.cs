/*
 * Enumerates the fields of a user registration form, including the separate confirmation fields
 * for email and password.
 */
namespace Decisions.UnitTests.Web.PageModels
{
    public enum RegisterUserFields
    {
        EmailAddress,
        ConfirmEmailAddress,
        Password,
        ConfirmPassword,
        FirstName,
        Address,
        Zip,
        City,
        State,
        PhoneNumber
    }
}
