/*
 * Exposes the outcome names a component can lead to.
 */
namespace NorbeTix.UI.Core.FormDesignerModel
{
    public interface ISilverFormOutcomePathProvider
    {
        string[] PossibleOutcomeNames { get; }
    }
}
