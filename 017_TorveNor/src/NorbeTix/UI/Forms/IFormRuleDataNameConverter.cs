/*
 * Converts data names to and from their form rule form.
 */
namespace NorbeTix.UI.Forms
{
    public interface IFormRuleDataNameConverter
    {
        string ToFormRuleDataName(string dataName);
        string FromFormRuleDataName(string dataName);
    }
}
