using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;

namespace ZalvoVia.Mvc.Host.Models.Search
{
    /// <summary>
    /// One suggestion of the search box: a folder found by its path, or an entity found by its name
    /// with its tags.
    /// </summary>
    public class EntitySearchSuggestionModel
    {
        public EntitySearchSuggestionModel(SubFolderData folder)
        {
            Id = folder.FolderId;
            Name = folder.FolderDisplayName;
            TypeName = typeof(TorveNor.ServiceLayer.Services.Folder.Folder).FullName;
            IsFolder = true;
        }

        public EntitySearchSuggestionModel(EntityHeaderData entity, string[] tags)
        {
            Id = entity.Id;
            Name = entity.EntityName;
            TypeName = entity.TypeName;
            ShortTypeName = entity.ShortTypeName;
            Description = entity.EntityDescription;
            Tags = tags;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string ShortTypeName { get; set; }
        public string Description { get; set; }
        public string[] Tags { get; set; }
        public bool IsFolder { get; set; }
    }
}
