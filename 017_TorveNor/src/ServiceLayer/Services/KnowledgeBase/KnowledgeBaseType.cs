
/*
 * Six kinds of knowledge base item; Article is 0 and so the default.
 */
namespace TorveNor.ServiceLayer.Services.KnowledgeBase
{
    public enum KnowledgeBaseType
    {
        Article,
        FAQ,
        Alert,
        ExtLink,
        IntLink,
        Document
    }
}
