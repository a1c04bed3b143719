/*
 * Fails a property with one fatal, translated issue unless it holds at least one non-blank outcome
 * path, given as a string or string array.
 */
using TorveNor;
using TorveNor.Utilities;
using System.Linq;
using ZalvoVia.Mvc.Host.Helpers;

namespace NorbeTix.UI.Forms
{
    public class OutcomePathNameValidationAttribute : RuleAttribute
    {
        public override ValidationIssue[] RunRule(string name, object owningObject, object value)
        {
            string[] paths = null;
            if(value is string[])
                paths = (string[])value;
            else if(value is string)
                paths = new string[] { (string)value };
            // Blank entries are dropped, so { "", " " } counts as no path.
            if(paths != null)
                paths = paths.Where(o => (!string.IsNullOrWhiteSpace(o))).ToArray();
            
            // Any other value type leaves paths null and fails the same way.
            if(paths == null || paths.Length == 0)
                return new ValidationIssue[] { new ValidationIssue(owningObject, TranslationServiceHelper.GetMyTranslatedText("No outcome path specified."), string.Empty, BreakLevel.Fatal) };
            return new ValidationIssue[0];
        }
    }

}
