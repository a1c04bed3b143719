/*
 * Four values with explicit codes, where Unknown, at zero, is the enum's default value.
 */
namespace TorveNor.Design.Form
{
    public enum SelvoMex
    {
        Unknown = 0,
        Custom = 1,
        RequiredDataMissing = 2,
        Runtime = 3
    }
}
