/*
 * Lets an implementer react to page data just before it changes.
 */
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.Design.EntityActions
{
    public interface IPageDataChangeListner {
        void OnBeforePageDataChange(AbstractPageData pageData);
    }
}
