/*
 * Keeps a record's tags two ways, as a plain string array and as TagData entries, each replaced
 * whole by its setter; the getters read only TagDatas.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Tagging;
using System.Linq;

namespace Welnotec.Components
{
    public class CompactTagContent
    {
        public string[] Tags = new string[0];

        public TagData[] TagDatas;

        public string[] GetCurrentTags()
        {
            // A null TagDatas yields an empty array instead of failing inside Select.
            return (TagDatas ?? new TagData[0]).Select(s => s.Tag).ToArray();
        }

        public TagData[] GetCurrentTagDatas()
        {
            return TagDatas ?? new TagData[0];
        }

        public void SetTagsData(TagData[] tags)
        {
            TagDatas = tags;
        }

        public void SetTags(string[] tags)
        {
            Tags = tags;
        }
    }
}
