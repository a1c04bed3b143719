namespace TorveNor.Design.Form
{
    /// <summary>
    /// A source of form toolbox elements: their categories under a node path, the elements in a
    /// category, a search over them and the user's favourites.
    /// </summary>
    public interface IFormElementFactory
    {
        string[] GetCategories(string[] nodes, string currentFolderId);

        FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId);

        FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId);

        FormToolboxInformation[] GetFavoriteSteps();
    }
}
