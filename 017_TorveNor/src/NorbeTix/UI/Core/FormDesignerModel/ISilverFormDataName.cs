/*
 * Contract for a component's data name, its required-message settings, its full list of data names
 * and the provider properties it exposes.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataName
    {
       string DataName { get; set; }
       bool OverrideRequiredMessage { get; set; }
       string RequiredMessage { get; set; }
        bool IsDataNameRequired { get; }
        string[] GetDataNames();

       string[] DataProviderProperties { get; }
    }
}
