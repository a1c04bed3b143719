/*
 * Defines an edit action that creates a new folder entity of the configured type and saves it
 * through the ORM. GetContextID(string) instantiates ForType and sets its folder id. It then
 * registers the object through the inherited RegisterContextIDFromObject, which hooks the base
 * OnContextEditCompleted handler. When the edit is saved with no fatal validation issue, the base
 * SetValue calls the setValue delegate, which this class points at SetObject to store the entity.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System.CodeDom.Compiler;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class AddEntityAction : EditObjectAction
    {
        #region Constructors

        public AddEntityAction(Type forType, string name, string description, string title)
            : this(forType, name, description, null, title)
        {
        }

        /// <summary>
        /// Builds the action
        /// </summary>
        /// <param name="forType">
        /// This is an AbstractFolderEntity
        /// </param>
        public AddEntityAction(Type forType, string name, string description, string category, string title) :
            base(name, description, category, title)
        {
            this.ForType = forType;
            if (forType != null)
            {
                ForTypeName = forType.Name;
            }
            // These assignments replace the Silverlight and MVC handlers that the protected base
            // constructor set through CreateHandlers.
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("AddEntityActionHandler");
            this.MvcActionHandler = new MvcActionHandler("AddEntityActionHandler", true);

            // No getter delegate is needed, because GetContextID(string) builds the object itself
            // instead of going through GetValue.
            this.getValue = null;
            this.setValue = new SetValueDelegate(SetObject);
            // This overrides the base default of "OK". Setting CancelActionName to null replaces
            // the base default of "CANCEL".
            this.OkActionName = "SAVE";
            this.CancelActionName = null;
        }

        #endregion Constructors

        #region Methods

        public virtual string GetContextID(string entityFolderID)
        {
            // ForType must be AbstractFolderEntity or a subclass; any other type, including a null
            // ForType, fails here.
            if (!(typeof(AbstractFolderEntity).IsAssignableFrom(ForType)))
            {
                throw new LoggedException(String.Format("type {0} is not AbstractFolderEntity", ForType));
            }

            // Activator.CreateInstance needs a public parameterless constructor on ForType and
            // throws if there is none.
            AbstractFolderEntity newEntity = (AbstractFolderEntity)Activator.CreateInstance(ForType);
            newEntity.EntityFolderID = entityFolderID;
            // Registration subscribes the base save handler, so the new entity is only stored once
            // the user saves it.
            return this.RegisterContextIDFromObject(newEntity);
        }

        #region Core Methods

        /// <summary>
        /// This is reached only through setValue, after a Saved edit with no fatal issue; it
        /// rejects null and any object that is not an IORMEntity.
        /// </summary>
        protected virtual void SetObject(AbstractUserContext userContext, object editedObject)
        {
            if (editedObject == null)
            {
                throw new ArgumentNullException("editedObject");
            }

            if (!(typeof(IORMEntity).IsAssignableFrom(editedObject.GetType())))
            {
                throw new ArgumentException("editedObject is not an IORMEntity", "editedObject");
            }

            DynamicORM orm = new DynamicORM();

            log.Debug("saving object {0} to ORM", editedObject);
            orm.Store((IORMEntity)editedObject);
        }

        #endregion Core Methods

        #region Fields
        /// <summary>
        /// A single static logger is shared by all instances of this action.
        /// </summary>
        static Log log = new Log("Service Layer");
        #endregion Fields
        #endregion Methods
    }
}
