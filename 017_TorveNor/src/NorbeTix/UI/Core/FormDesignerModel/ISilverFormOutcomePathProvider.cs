namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// Read-only list: names are read through this interface but cannot be assigned through it.
    /// </summary>
    public interface ISilverFormOutcomePathProvider
    {
        // For components like radio buttons and checkbox lists,
        // the designer UI will map some components outcomes to the known available outcomes for the form.
        // Not needed for form output mapping, because in that case it uses wires.
        // This interface is for components which allow blocks to output to e.g. the NEXT slurp in data from another tab.
        string[] PossibleOutcomeNames { get; }
    }
}
