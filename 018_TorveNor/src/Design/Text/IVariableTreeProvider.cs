using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Text
{
    /// <summary>
    /// This interface is expected to applied to the expunged or otherwise non persisted DataDescription that are
    /// necessary for certain data sets that are super huge such as sub-processes.
    /// </summary>
    public interface IVariableTreeProvider
    {
        /// <summary>
        /// Call Applies on the data descriptions before using the category and variable queries of
        /// this provider.
        /// </summary>
        bool Applies(DataDescription[] data);

        string[] GetRootCategories();
        string[] GetSubCategories(string parentCategoryPath);
        string[] GetVariableNames(string categoryPath);

        object GetData(string path, DataPair[] data);
    }
}
