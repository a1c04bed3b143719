/*
 * Exposes the outcome names a component can produce, as strings.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormOutcomePathProvider
    {
        string[] PossibleOutcomeNames { get; }
    }
}
