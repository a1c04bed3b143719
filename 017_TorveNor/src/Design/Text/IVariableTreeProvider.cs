/*
 * A pluggable source of merge variables. Applies decides whether it serves the given data and
 * merge type. The other members browse categories by path string, fetch a value at a path from
 * DataPair data, and return design text for a path.
 */
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    public interface IVariableTreeProvider
    {
        bool Applies(DataDescription[] data, MergeDataType type);

        DynamicTreeNode[] GetRootCategories();

        DynamicTreeNode[] GetSubCategories(string parentCategoryPath);

        DynamicTreeNode[] GetVariableNames(string categoryPath);

        object GetData(string path, DataPair[] data);

        string GetDesignText(string path);
    }
}
