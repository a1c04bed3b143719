/*
 * Builds edit-object actions that create a new element. The action's value is an
 * ElementContextInfo that says where and what to create, and setting that value back passes it to
 * CreateElementRegistrationHelper.Create. One constructor builds the context once and creates with
 * no custom handler. The other rebuilds the context on every read and passes a caller-supplied
 * registration delegate through. The Rule, Flow and TextMerge subclasses only fix the element type
 * and forward to one of these two constructors.
 */
using TorveNor;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using ArgumentNullException = System.ArgumentNullException;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class SimpleCreateElementAction : EditObjectAction
    {
        /// <summary>
        /// Variant keyed by behavior type name: the context object is built once here, and every
        /// read of the value returns that same instance.
        /// </summary>
        public SimpleCreateElementAction(string name, string description, string category, string title, ElementType elementType, string folderId,
            string elementBehaviorTypeName = null, string elementBaseName = null)
            : base(name, description, category, title)
        {
            this.ElementContextInfo = new ElementContextInfo(folderId, elementType, this.PreSelectedTemplateId, 
                elementBehaviorTypeName, this.SubElementType, elementBaseName);
            this.getValue = () => this.ElementContextInfo;
            // Creation runs only when the incoming object is an ElementContextInfo; null or any
            // other type is ignored without an error.
            this.setValue = (userContext, obj) =>
            {
                ElementContextInfo eci = obj as ElementContextInfo;
                if (eci != null)
                {
                    // Passes no custom handler, where the delegate-based constructor below passes
                    // createHandler in the same position.
                    CreateElementRegistrationHelper.Create(eci, null, true);
                }
            };

            // The OK action is named CREATE, and CancelActionName is cleared to null.
            this.OkActionName = "CREATE";
            this.CancelActionName = null;
        }


        /// <summary>
        /// Set only by the behavior-name constructor; on actions from the delegate-based
        /// constructor it stays null, because their context is built inside getValue.
        /// </summary>
        public ElementContextInfo ElementContextInfo { get; private set; }

        /// <summary>
        /// Always true, so these creation actions are kept out of the user portal.
        /// </summary>
        public override bool HideInUserPortal
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Delegate-based variant: the handler is stored in BackendHandler and also captured by
        /// setValue, so both refer to the same delegate.
        /// </summary>
        public SimpleCreateElementAction(string name, string description, string category, string title, ElementType elementType, string folderId,
            CreateElementRegistrationDelegate createHandler, string elementBaseName = null)
            : base(name, description, category, title)
        {
            this.BackendHandler = createHandler;
            // A new context is built on every read, so values assigned to PreSelectedTemplateId
            // and SubElementType after construction are picked up. The based-on choice is fixed to
            // Template and hidden.
            this.getValue = () => new ElementContextInfo(folderId, elementType, 
                this.PreSelectedTemplateId, null, this.SubElementType, elementBaseName)
            {
                HideBasedOnOptions = true,
                BasedOn = CreateElementBasedOn.Template
            };
            this.setValue = (userContext, obj) =>
            {
                ElementContextInfo eci = obj as ElementContextInfo;
                if (eci != null)
                {
                    CreateElementRegistrationHelper.Create(eci, createHandler, true);
                }
            };

            this.OkActionName = "CREATE";
            this.CancelActionName = null;
        }

        /// <summary>
        /// Excluded from Json.NET serialization; only the delegate-based constructor sets it, and
        /// it stays null otherwise.
        /// </summary>
        [JsonIgnore]
        public CreateElementRegistrationDelegate BackendHandler { get; private set; }

        /// <summary>
        /// Read whenever an element context is built; see the two constructors for when that
        /// happens.
        /// </summary>
        public string PreSelectedTemplateId { get; set; }

        public string SubElementType { get; set; }
    }

    /// <summary>
    /// Rule-creating action: both constructors forward with ElementType.Rule and otherwise behave
    /// as the base constructors.
    /// </summary>
    [DataContract]
    public class SimpleCreateRuleAction : SimpleCreateElementAction
    {
        public SimpleCreateRuleAction(string name, string description, string category, string title, string folderId,
            string elementBehaviorTypeName, string elementBaseName = null)
            : base(name, description, category, title, ElementType.Rule, folderId, elementBehaviorTypeName, elementBaseName) { }
        public SimpleCreateRuleAction(string name, string description, string category, string title, string folderId,
            CreateElementRegistrationDelegate createHandler, string elementBaseName = null)
            : base(name, description, category, title, ElementType.Rule, folderId, createHandler, elementBaseName) { }
    }

    /// <summary>
    /// Flow-creating action: both constructors forward with ElementType.Flow and otherwise behave
    /// as the base constructors.
    /// </summary>
    [DataContract]
    public class SimpleCreateFlowAction : SimpleCreateElementAction
    {
        public SimpleCreateFlowAction(string name, string description, string category, string title, string folderId,
            string elementBehaviorTypeName, string elementBaseName = null)
            : base(name, description, category, title, ElementType.Flow, folderId, elementBehaviorTypeName, elementBaseName) { }
        public SimpleCreateFlowAction(string name, string description, string category, string title, string folderId,
            CreateElementRegistrationDelegate createHandler, string elementBaseName = null)
            : base(name, description, category, title, ElementType.Flow, folderId, createHandler, elementBaseName) { }
    }

    /// <summary>
    /// Text-merge-creating action: both constructors forward with ElementType.TextMerge and
    /// otherwise behave as the base constructors.
    /// </summary>
    [DataContract]
    public class SimpleCreateTextMergeAction : SimpleCreateElementAction
    {
        public SimpleCreateTextMergeAction(string name, string description, string category, string title, string folderId,
            string elementBehaviorTypeName, string elementBaseName = null)
            : base(name, description, category, title, ElementType.TextMerge, folderId, elementBehaviorTypeName, elementBaseName) { }
        public SimpleCreateTextMergeAction(string name, string description, string category, string title, string folderId,
            CreateElementRegistrationDelegate createHandler, string elementBaseName = null)
            : base(name, description, category, title, ElementType.TextMerge, folderId, createHandler, elementBaseName) { }
    }
}
