/*
 * Contract for supplying an array of data names through GetDataNames.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataValidationLink
    {
        string[] GetDataNames();
    }
}
