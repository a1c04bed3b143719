/*
 * Contract that links validation to the data names it returns.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataValidationLink
    {
        string[] GetDataNames();
    }
}
