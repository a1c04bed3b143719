/*
 * Defines an action that edits an existing ORM entity. GetContextID checks that the entity exists,
 * fetches it, and wraps it in a ReflectionContextProvider. It registers that provider and returns
 * the context id. The provider's AfterEditComplete event is wired to OnEditComplete, which stores
 * the edited object back through a new DynamicORM unless the edit was canceled or has a fatal
 * validation issue. The class derives from BaseActionType directly, so it declares its own copies
 * of the editor properties.
 */
using System;
using System.CodeDom.Compiler;
using TorveNor.Design.Properties;
using System.Linq;
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class EditEntityAction : BaseActionType
    {
        #region Constructors

        public EditEntityAction(Type forType, string name, string description)
            : this(forType, name, description, null)
        {
        }

        /// <summary>
        /// The default OK label is "SAVE", unlike EditObjectAction's "OK".
        /// </summary>
        string _okActionName = "SAVE";

        public EditEntityAction(Type forType, string name, string description, string category)
            : base(name, description, category)
        {
            this.ForType = forType;
            if (forType != null)
            {
                ForTypeName = forType.Name;
            }
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditEntityActionHandler");
            this.MvcActionHandler = new MvcActionHandler("EditEntityActionHandler", true);
            // The key uses the type's FullName: a type whose FullName is A.B gives "editA.B", and
            // a null forType gives just "edit".
            this.PersistWindowSizeKey = "edit" + (forType != null ? forType.FullName : null);
        }

        #endregion Constructors

        #region Properties
        #region Type of action

        /// <summary>
        /// ForType is not a DataMember, so only ForTypeName crosses the data contract.
        /// </summary>
        public Type ForType { get; set; }

        [DataMember]
        public string ForTypeName { get; set; }

        #endregion

        [DataMember]
        public PropertyEditorType EditorType { get; set; }

        [DataMember]
        public bool IsReadOnly { get; set; }

        [DataMember]
        public string OkActionName { 
            get { return _okActionName;}
            set { _okActionName = value; }
        }

        private string _cancelActionName;
        [DataMember]
        public string CancelActionName { get { return _cancelActionName;}
            set { _cancelActionName = value; }
        }
        #endregion Properties

        #region Methods

        public string GetContextID(string entityID)
        {
            // A null id is rejected before the ORM is queried.
            if (entityID == null)
            {
                throw new ArgumentNullException("entityID");
            }
            DynamicORM orm = new DynamicORM();
            // The existence check comes before Fetch so that a missing entity raises a logged
            // error naming the id and type.
            if (!orm.Exists(ForType, entityID, false, false))
            {
                throw new LoggedException(String.Format("entity {0} of type {1} does not exist", entityID, ForType));
            }

            log.Debug(String.Format("fetching entity {0} of type {1}", entityID, ForType));
            IORMEntity entity = orm.Fetch(ForType, entityID, false, false);

            log.Debug(String.Format("registering entity {0} of type {1}", entityID, ForType));
            ReflectionContextProvider provider = new ReflectionContextProvider(entity);
            // The edit is saved only through this handler, so GetContextID must be used to
            // register the entity.
            provider.AfterEditComplete += OnEditComplete;

            return ContextProviderRegistration.RegisterContext(provider);
        }

        protected virtual void OnEditComplete(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            // Only Canceled stops the save here; every other result goes on to validation.
            if (args.Result == EditCompleteType.Canceled)
            {
                return;
            }

            ValidationIssue[] reasons = sender.GetInvalidReasons();

            // Warnings and other non-fatal issues do not block the save; a single Fatal issue
            // does.
            if (reasons != null && reasons.Length > 0)
            {
                if (reasons.Any(issue => issue.Level == BreakLevel.Fatal))
                {
                    return;
                }
            }

            // Only a ReflectionContextProvider exposes Target here; any other sender gives null
            // and fails below.
            object editedObject = sender is ReflectionContextProvider ? ( (ReflectionContextProvider)sender ).Target : null;
            if (editedObject == null)
            {
                throw new ArgumentNullException("args");
            }

            if (!(typeof(IORMEntity).IsAssignableFrom(editedObject.GetType())))
            {
                throw new ArgumentException("args.EditedObject is not an IORMEntity", "args");
            }

            // Each save uses a fresh DynamicORM instance.
            DynamicORM orm = new DynamicORM();

            log.Debug("saving object {0} to ORM", editedObject);
            orm.Store((IORMEntity)editedObject);
        }

        #endregion Methods

        /// <summary>
        /// The editor's minimum width and height default to 0 unless they are set.
        /// </summary>
        [DataMember]
        public int MinEditorWidth { get; set; }

        [DataMember]
        public int MinEditorHeight { get; set; }

        #region Fields
        /// <summary>
        /// A single static logger is shared by all instances of this action.
        /// </summary>
        static Log log = new Log("Service Layer");
        #endregion Fields
	}
}
