/*
 * Supplies merge data for a path as descriptions and labels; the extensions add a formatting
 * option, calculated data names, and dynamic categories and data per path.
 */
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Controls.RichText
{
    public interface IMergeDataLoader
    {
        bool IsLoadingAsync { get; }

        DataDescription[] LoadData(string path);
        string GetLabel(string path, DataDescription dataDescription);
    }

    public interface IMergeDataLoaderWithFormatOption : IMergeDataLoader
    {
        bool AllowFormatting { get; }
    }

    public interface IMergeWithCalculatedDataLoader : IMergeDataLoader
    {
        string[] LoadCalculateData();
    }

    public interface IMergeWithDynamicDataLoader : IMergeDataLoader
    {
        string[] LoadDynamicCategories(string path);
        string[] LoadDynamicData(string path);
    }
}
