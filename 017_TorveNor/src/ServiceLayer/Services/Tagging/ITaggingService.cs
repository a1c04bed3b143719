/*
 * Defines TagEventType and an authenticated, initializable WCF contract for tags. Tags are named
 * by strings and attached to objects by object id and type name. Operations add, remove and clear
 * tags on objects, list tags and counts, create, rename, save and delete tags and tag lists, check
 * permissions and existence, and keep per-entity notes on tags. Every operation takes an
 * AbstractUserContext first.
 */
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    /// <summary>
    /// Values run 0 to 2 in declaration order, so Added is the default.
    /// </summary>
    public enum TagEventType
    {
        Added,
        Deleted,
        Updated,
    }


    [ServiceContract]
	public interface ITaggingService : IInitializableService, IAuthenticatedService
	{
        /// <summary>
        /// AddTag takes both objectType and objectShortType, while RemoveTag and ClearTags identify
        /// the object by objectType alone.
        /// </summary>
        [OperationContract]
        TagData AddTag(AbstractUserContext userContext, string objectID, string objectType, string objectShortType, string tag);

        [OperationContract]
        void RemoveTag(AbstractUserContext userContext, string objectID, string objectType, string tag);

        [OperationContract]
        void ClearTags(AbstractUserContext userContext, string objectID, string objectType);

        [OperationContract]
        string[] GetTags(AbstractUserContext userContext, string objectID, string objectType);

        [OperationContract]
        string[] GetAllTags(AbstractUserContext userContext);

        [OperationContract]
        TagSummary[] GetAllTagCounts(AbstractUserContext userContext);

        [OperationContract]
        TagSummary[] GetTypeCounts(AbstractUserContext userContext, string tagName);

        [OperationContract]
        TagData[] GetTaggedObjects(AbstractUserContext userContext, string tagName);

        /// <summary>
        /// Besides name and description, this takes a folder id and an AbstractEntityExtensionData,
        /// so a tag is created together with its extension data in one call; it returns a string.
        /// </summary>
        [OperationContract]
        string CreateTag(AbstractUserContext userContext, string tag, string description, string folderId, AbstractEntityExtensionData extensionObject);

        [OperationContract]
        string CreateTagList(AbstractUserContext userContext, TagList tagList);

        [OperationContract]
        void DeleteTag(AbstractUserContext userContext, string tag);

        [OperationContract]
        string[] GetAllTagsByExtensionType(AbstractUserContext userContext, string extensionTypeName);

        [OperationContract]
        TagList GetTagItemByTag(AbstractUserContext userContext, string tagName);

        [OperationContract]
        bool CheckUserCanCreateTags(AbstractUserContext userContext);

        [OperationContract]
        void RenameTag(AbstractUserContext userContext, string oldName, string newName);

        [OperationContract]
        void SaveTag(AbstractUserContext userContext, TagList tag);

        [OperationContract]
        TagForTree[] GetAllTagsForTree(AbstractUserContext userContext);

        [OperationContract]
        TagForTree[] GetCategoriesAndTagsForTree(AbstractUserContext userContext, string ownerEntityTypeName);

        /// <summary>
        /// CanAddTag also takes the short type name, matching AddTag's objectShortType, while
        /// CanBrowseTag does not.
        /// </summary>
        [OperationContract]
        bool CanAddTag(AbstractUserContext userContext, string ownerEntityTypeName, string tagName, string ownerEntityShortTypeName);

        [OperationContract]
        bool CanBrowseTag(AbstractUserContext userContext, string ownerEntityTypeName, string tagName);

        /// <summary>
        /// Notes are addressed by tag name and entity id together, and AddTagNote, GetNoteForTag
        /// and DeleteTagNote all use that same pair.
        /// </summary>
        [OperationContract]
        void AddTagNote(AbstractUserContext userContext, string tagName, string note, string entityId);

        [OperationContract]
        string GetNoteForTag(AbstractUserContext userContext, string tagName, string entityId);

        [OperationContract]
        void DeleteTagNote(AbstractUserContext userContext, string tagName, string entityId);

        [OperationContract]
        TagData[] GetTagsByObjectID(AbstractUserContext userContext, string entityID, string entityTypeName);

        /// <summary>
        /// Batch form of GetTagsByObjectID: several ids of one entityTypeName, answered as
        /// TagDataWrapper items instead of flat TagData.
        /// </summary>
        [OperationContract]
        TagDataWrapper[] GetTagsByObjectIDs(AbstractUserContext userContext, string[] entityIDs, string entityTypeName);

        [OperationContract]
        void SaveTagData(AbstractUserContext userContext, TagData tagData);

        [OperationContract]
        bool CheckTagExists(AbstractUserContext userContext, string tag);

        [OperationContract]
        void AddTagList(AbstractUserContext userContext, string tag);

        [OperationContract]
        string[] GetBrowseableTagsForEntity(AbstractUserContext userContext, string ownerEntityTypeName);

        [OperationContract]
        string GetHintText(AbstractUserContext userContext);
    }
}
