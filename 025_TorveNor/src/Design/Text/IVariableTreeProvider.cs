/*
 * Presents variables as a category tree. Applies tests a set of data descriptions, categories and
 * variable names are listed by path string, and GetData resolves a path against DataPair values.
 */
namespace TorveNor.Design.Text
{
    public interface IVariableTreeProvider
    {
        bool Applies(TorveNor.Design.Flow.Mapping.DataDescription[] data);
        string[] GetRootCategories();
        string[] GetSubCategories(string parentCategoryPath);

        string[] GetVariableNames(string categoryPath);
        
        object GetData(string path, TorveNor.ServiceLayer.Services.ContextData.DataPair[] data);
    }
}
