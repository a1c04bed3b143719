/*
 * The mode a form runs in; zero means unknown.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public enum SilverEnvironmentState
    {
        Unknown = 0,
        Design = 1,
        Runtime = 2,
        Preview = 4
    }

}
