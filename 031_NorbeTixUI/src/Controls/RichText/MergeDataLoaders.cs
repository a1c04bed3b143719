/*
 * Three interfaces extend IMergeDataLoader with string-array loaders; the factory and dynamic ones
 * read categories and data from a path, the calculated one takes none.
 */
namespace NorbeTix.UI.Controls.RichText
{
    public interface IMergeFactoryDataLoader : IMergeDataLoader
    {
        string[] LoadFactoryCategories(string path);

        string[] LoadFactoryData(string path);
    }

    public interface IMergeDynamicDataLoader : IMergeDataLoader
    {
        string[] LoadDynamicCategories(string path);

        string[] LoadDynamicData(string path);
    }

    public interface IMergeCalculatedDataLoader : IMergeDataLoader
    {
        string[] LoadCalculateData();
    }
}
