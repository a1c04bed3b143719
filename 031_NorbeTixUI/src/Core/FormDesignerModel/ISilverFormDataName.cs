/*
 * Gives a form component a settable name for its data.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormDataName
    {
        string DataName { get; set; }
        
    }
}
