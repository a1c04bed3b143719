/*
 * Defines loaders that return string arrays for a path, together with a label lookup and an
 * IsLoadingAsync flag. Three extensions add loading of factory categories and data, of dynamic
 * categories and data, or of calculated data, which takes no path.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public interface IMergeDataLoader
    {
        bool IsLoadingAsync { get; }

        string[] LoadData(string path);
        string GetLabel(string path);
    }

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
