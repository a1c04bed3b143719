/*
 * Names the two account recovery choices: reset the password or answer a security question.
 */
namespace Decisions.UnitTests.Web.PageModels
{
    public enum ResetOptions
    {
        ResetPassword,
        AnswerSecurityQuestion
    }
}
