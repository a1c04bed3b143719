/*
 * Describes an action that opens an editor on a context provider and reports how the edit ended.
 * The provider is either given directly or fetched later through a delegate, in which case
 * GetContextID resolves it on first use and only then attaches the stored completion handler.
 * Completion reaches callers either through success and cancel callbacks, routed by
 * BeforeEditCompleted, or through a raw completion handler subscribed to the provider's
 * BeforeEditComplete event. Every constructor calls CreateHandlers so the client handlers and the
 * window-size key are always set.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class EditProviderAction : BaseActionType
    {
        private readonly EditSuccessEventHandler success;
        private readonly EditCancelEventHandler canceled;
        /// <summary>
        /// Null until GetContextID runs when the action was built with a fetcher delegate; set once
        /// and reused after that.
        /// </summary>
        private IContextProvider provider;
        private GetContextProvider getContextDelegate;
        /// <summary>
        /// Handler held back until the delayed provider exists, because there is nothing to
        /// subscribe to at construction time.
        /// </summary>
        private ContextProviderEditCompleteEventHandler editCompleteForDelayedContext;
        /// <summary>
        /// Builds the key used to remember the editor window size from category and name; for
        /// example, category null and name "Edit" give "NoCat||Edit".
        /// </summary>
        private void CreateHandlers()
        {
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EditProviderActionHandler");
            MvcActionHandler = new MvcActionHandler("EditProviderActionHandler", true);
            PersistWindowSizeKey = (this.Category == null ? "NoCat" : this.Category) + "||" + this.Name;
        }

        public EditProviderAction(String name, IContextProvider provider, ContextProviderEditCompleteEventHandler editComplete) : this(name, (String) null, provider, editComplete)
        {
        }

        /// <summary>
        /// The chained constructor passes null success and cancel callbacks, so BeforeEditCompleted
        /// is not subscribed and editComplete is the only handler added here; a null provider is
        /// rejected by that constructor before this subscription runs.
        /// </summary>
        public EditProviderAction(String name, String description, IContextProvider provider, ContextProviderEditCompleteEventHandler editComplete) : this(name, description, (String) null, provider, (EditSuccessEventHandler) null, (EditCancelEventHandler) null)
        {
            provider.BeforeEditComplete += editComplete.Invoke;
        }
        public EditProviderAction(string name, string description, string category, IContextProvider provider, ContextProviderEditCompleteEventHandler editComplete) : this(name, description, category, provider, (EditSuccessEventHandler) null, (EditCancelEventHandler) null)
        {
            provider.BeforeEditComplete += editComplete.Invoke;
        }

        /// <summary>
        /// Used to record the context ID handed out by GetContextID.
        /// </summary>
        private readonly Log log = new Log("Service Layer");
        private string _okActionName = "OK";
        private string _cancelActionName = "CANCEL";

        /// <summary>
        /// Creates a new EditProviderAction.
        /// </summary>
        public EditProviderAction(string name, string description, string category, IContextProvider provider,
                                  EditSuccessEventHandler successDelegate, EditCancelEventHandler canceledDelegate)
            : base(name, description, category)
        {
            // Only this constructor and the ones chaining into it check the provider; the
            // fetcher-based constructors take no provider and do not check the delegate.
            if (provider == null)
            {
                throw new ArgumentNullException("provider");
            }

            this.provider = provider;

            this.success = successDelegate;
            this.canceled = canceledDelegate;

            // Subscribes only when at least one callback exists, so an action with neither adds no
            // event handler to the provider.
            if (this.success != null || this.canceled != null)
            {
                this.provider.BeforeEditComplete += this.BeforeEditCompleted;
            }

            this.CreateHandlers();

        }

        /// <summary>
        /// Defers fetching the provider: the delegate is not called here but on the first
        /// GetContextID call.
        /// </summary>
        public EditProviderAction(string name, string description, string category, GetContextProvider providerFetcher,
                                  EditSuccessEventHandler successDelegate, EditCancelEventHandler canceledDelegate)
            : base(name, description, category)
        {
            getContextDelegate = providerFetcher;
            this.success = successDelegate;
            this.canceled = canceledDelegate;

            if (this.success != null || this.canceled != null)
            {
                // Stores BeforeEditCompleted so GetContextID can subscribe it to the provider once
                // it is fetched.
                editCompleteForDelayedContext = (this.BeforeEditCompleted);
            }

            this.CreateHandlers();

        }

        /// <summary>
        /// Creates a new EditProviderAction.
        /// </summary>
        public EditProviderAction(string name, string description, string category, GetContextProvider providerFetcher,
                                  ContextProviderEditCompleteEventHandler editComplete)
            : base(name, description, category)
        {
            // Here the caller's handler is stored directly for later subscription, bypassing the
            // success and cancel routing.
            getContextDelegate = providerFetcher;
            editCompleteForDelayedContext = editComplete;

            CreateHandlers();
        }

        /// <summary>
        /// Creates a new EditProviderAction.
        /// </summary>
        protected EditProviderAction(string name, string description, string category)
            : base(name, description, category)
        {
            this.CreateHandlers();
        }

        /// <summary>
        /// Optional: change the type of editor to accommodate making a larger resizable editor
        /// </summary>
        [DataMember]
        public PropertyEditorType EditorType { get; set; }

        /// <summary>
        /// Called when the edit is complete on a context provider
        /// </summary>
        /// <param name="sender">The context provider sending the event</param>
        /// <param name="args">What we're expecting the edit to have done</param>
        public virtual void BeforeEditCompleted(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {

            // Any result other than Canceled is treated as success; a missing callback for the
            // chosen branch is simply skipped.
            if (args.Result == EditCompleteType.Canceled)
            {
                if (this.canceled != null)
                {
                    this.canceled(sender);
                }
            }
            else
            {
                if (this.success != null)
                {
                    this.success(sender);
                }
            }
        }

        /// <summary>
        /// Reports back the context ID for the context provider registered for this action.
        /// </summary>
        /// <returns>The string ID of the stored context provider.</returns>
        public virtual string GetContextID()
        {
            // The fetcher runs only while provider is null, so the delegate is called and the
            // handler subscribed at most once; later calls reuse the stored provider.
            if (provider == null && getContextDelegate != null)
            {
                provider = getContextDelegate();
                if (editCompleteForDelayedContext != null)
                {
                    provider.BeforeEditComplete += editCompleteForDelayedContext;
                }
            }
            // Registration happens on every call, and the returned ID is what the client uses to
            // find this provider.
            string contextId = ContextProviderRegistration.RegisterContext(provider);

            log.Debug("context provider registered with context id = {0}", contextId);

            return contextId;

        }

        /// <summary>
        /// The minimum width requirement for the editor that might contain this widget
        /// </summary>
        [DataMember]
        public int MinEditorWidth { get; set; }

        /// <summary>
        /// The minimum height requirement for the editor that might contain this widget
        /// </summary>
        [DataMember]
        public int MinEditorHeight { get; set; }

        /// <summary>
        /// Label defaults come from the field initializers above: "OK" and "CANCEL".
        /// </summary>
        [DataMember]
        public string OkActionName
        {
            get
            {
                return this._okActionName;
            }
            set
            {
                this._okActionName = value;
            }
        }

        [DataMember]
        public string CancelActionName
        {
            get
            {
                return this._cancelActionName;
            }
            set
            {
                this._cancelActionName = value;
            }
        }
    }
}
