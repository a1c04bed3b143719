/*
 * Gives a component a settable data name and a list of provider property names.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataName
    {
        string DataName { get; set; }
        string[] DataProviderProperties { get; }
    }
}
