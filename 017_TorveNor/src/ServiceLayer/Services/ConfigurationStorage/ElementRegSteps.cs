/*
 * Defines two serializable action descriptors that pair a name, description and category with
 * handler names for two client front ends, plus an edit action that registers a new component.
 * Each descriptor's constructors chain into the most complete overload, and that overload fills
 * the settings and both handler references. The register action hands the editor a blank
 * ComponentCreateInfo through getValue and routes the edited object back through setValue to
 * RegisterComponent. RegisterComponent turns that object into an ElementRegistration and saves it
 * in the folder captured when the action was built.
 */
using TorveNor.Data.Messaging;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [DataContract]
    public class OpenFlowInNewWindowAction : TorveNor.ServiceLayer.Actions.BaseActionType
    {
        

        [DataMember]
        public string Alias { get; set; }
        [DataMember]
        public int Width { get; set; }
        [DataMember]
        public int Height { get; set; }

        /// <summary>
        /// Passes a null alias, so the alias stays unset and the window size falls through to the
        /// 300 by 400 defaults of the next overload.
        /// </summary>
        public OpenFlowInNewWindowAction(string name, string description, string category) : this(name, description, category, null)
        {
        }

        public OpenFlowInNewWindowAction(string name, string description, string category, string alias) : this(name, description, category, alias, 300, 400)
        {
        }

        /// <summary>
        /// Every constructor of this type ends here, so the handler references are set however the
        /// action is built.
        /// </summary>
        public OpenFlowInNewWindowAction(string name, string description, string category, string alias, int width, int height) : base(name, description, category)
        {
            this.Alias = alias;
            this.Width = width;
            this.Height = height;
            // The same short handler name feeds both handlers: a helper turns it into an
            // assembly-qualified type name for the Silverlight handler, and it names the MVC
            // handler directly.
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("OpenFlowInNewWindowActionHandler");
            MvcActionHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("OpenFlowInNewWindowActionHandler", false);
        }
    }

    [DataContract]
    public class CopyRunFlowUrlToClipboardAction : TorveNor.ServiceLayer.Actions.BaseActionType
    {
        

        [DataMember]
        public string Alias { get; set; }
        [DataMember]
        public bool HasInputData { get; set; }

        /// <summary>
        /// Passes a null alias; hasInputData defaults to false in both overloads.
        /// </summary>
        public CopyRunFlowUrlToClipboardAction(string name, string description, string category, bool hasInputData = false) : this(name, description, category, null, hasInputData)
        {
        }

        public CopyRunFlowUrlToClipboardAction(string name, string description, string category, string alias, bool hasInputData = false) : base(name, description, category)
        {
            this.HasInputData = hasInputData;
            this.Alias = alias;
            SilverLightActionHandler = TorveNor.ServiceLayer.Actions.Handlers.SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CopyRunFlowUrlToClipboardActionHandler");
            MvcActionHandler = new TorveNor.ServiceLayer.Actions.Handlers.MvcActionHandler("CopyRunFlowUrlToClipboardActionHandler", false);
        }
    }

    [DataContract]
    public class RegisterComponentAction: TorveNor.ServiceLayer.Actions.Common.EditObjectAction
    {
        /// <summary>
        /// Captured once at construction and written as the EntityFolderID of every registration
        /// this action saves.
        /// </summary>
        string folderId;

        public RegisterComponentAction(string folderId, string name, string description, string category, string title): 
            base(name, description, category, title)
        {
            this.folderId = folderId;
            // Each edit starts from a new, empty ComponentCreateInfo, and the edited object comes
            // back to RegisterComponent.
            this.getValue = () => new ComponentCreateInfo();
            this.setValue = RegisterComponent;
            this.OkActionName = "REGISTER";
            this.CancelActionName = null;
        }

        void RegisterComponent(TorveNor.ServiceLayer.Utilities.AbstractUserContext userContext, object compInfo)
        {
            if (compInfo == null)
            { 
                throw new ArgumentNullException(nameof(compInfo));
            }
                
            // The cast throws InvalidCastException if the editor returns an object of another
            // type.
            ComponentCreateInfo info = (ComponentCreateInfo)compInfo;
            
            // The new registration starts with empty input and outcome arrays and no configuration
            // data, so only its name, class name, element types and folder come from the form.
            ElementRegistration newComponentMeta = new ElementRegistration();
            newComponentMeta.EntityName = info.Name;
            newComponentMeta.ClassName = info.ClassName;         
            newComponentMeta.ElementAttribute = info.TypeOfElement;
            newComponentMeta.EntityFolderID = folderId;
            newComponentMeta.InputData = new DataDescription[] { };
            newComponentMeta.OutcomeData = new OutcomeScenarioData[] { };
            newComponentMeta.HasConfiguratonData = false;

            // Saves under the caller's user context, not one captured at construction.
            ConfigurationStorageService.Instance.Save(userContext, newComponentMeta);
        }

        /// <summary>
        /// Form model for the editor: the three fields sit in the "New Component" group in order 0,
        /// 1, 2, and the validation rules reject an empty name, an empty class name or an empty
        /// element type list.
        /// </summary>
        [ValidationRules]
        public class ComponentCreateInfo
        {
            [PropertyClassification(new string[] { "New Component" }, 0)]
            [TorveNor.Utilities.validation.Rules.EmptyStringRule]
            public string Name { get; set; }
            [PropertyClassification(new string[] { "New Component" }, "Class Name", 1)]
            [TorveNor.Utilities.validation.Rules.EmptyStringRule]
            public string ClassName { get; set; }
            [PropertyClassification(new string[] { "New Component" }, "Type Of Element", 2)]
            [TorveNor.Utilities.validation.Rules.ArrayEmptyRule]
            [EnumList(typeof(ElementType))]
            public ElementType[] TypeOfElement { get; set; }
        }
    }
}
