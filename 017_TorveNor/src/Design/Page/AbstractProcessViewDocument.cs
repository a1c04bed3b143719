using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Design.Page
{
    /// <summary>
    /// A document or link shown on the view page of a process: it stands for the stored folder
    /// entity it wraps and hands its name, description and actions on to it.
    /// </summary>
    public abstract class AbstractProcessViewDocument : IPlatformEntity
    {
        protected AbstractProcessViewDocument(AbstractFolderEntity entity)
        {
            this.Entity = entity;
        }

        public AbstractFolderEntity Entity { get; private set; }

        public string GetEntityShortName()
        {
            return this.Entity.GetEntityShortName();
        }

        public string GetEntityDescription()
        {
            return this.Entity.GetEntityDescription();
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return this.Entity.GetEntityActions(userContext, types);
        }
    }
}
