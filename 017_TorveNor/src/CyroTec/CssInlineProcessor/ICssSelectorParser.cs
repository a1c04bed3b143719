/*
 * Contract for CSS selectors: an int specificity, plus pseudo-element and pseudo-class checks.
 */
namespace CyroTec.CssInlineProcessor
{
    public interface ICssSelectorParser
    {
        int GetSelectorSpecificity(string selector);
        bool IsPseudoElement(string selector);
        bool IsPseudoClass(string selector);
    }
}
