/*
 * Three options for Silverlight actions: Yes, No and Both.
 */
namespace TorveNor.ServiceLayer.Services.Portal
{
    public enum SilverlightActionOption
    {
        Yes,
        No,
        Both
    }
}
