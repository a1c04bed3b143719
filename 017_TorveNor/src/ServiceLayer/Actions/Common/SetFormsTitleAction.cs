/*
 * Lets a user edit the form title settings of a registered element through a context provider.
 * CreateContextId has to run first: it registers a provider around new FormTitleSettings and
 * returns its id. Process then submits that provider and writes the settings onto the element
 * found by entityID, and UnRegisterContext removes the provider afterward.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SetFormsTitleAction : BaseActionType
    {
        [DataMember]
        public string Title { get; set; } = "Set Forms Title Style";


        private ORM<ElementRegistration> orm = new ORM<ElementRegistration>();

        public SetFormsTitleAction(ElementRegistration elReg)
            : base("Set Forms Title Style", "", "Manage")
        {
            this.MvcActionHandler = new MvcActionHandler("SetFormsTitleActionHandler", true);
        }

        public string CreateContextId()
        {
            return ContextProviderRegistration.RegisterContext(new ReflectionContextProvider(new FormTitleSettings()));
        }

        public void Process(AbstractUserContext userContext, string entityID, string contextId)
        {
            // If the id no longer maps to a ReflectionContextProvider, or no element is found for
            // entityID, the call does nothing.
            ReflectionContextProvider provider = ContextProviderRegistration.Get(contextId, true, true) as ReflectionContextProvider;
            if (provider != null)
            {
                provider.Submit();
                ElementRegistration reg = orm.Fetch(entityID);
                if (reg != null)
                {
                    // The provider's Target is the FormTitleSettings object created in
                    // CreateContextId.
                    BaseFormStep.SetTitleSettings(reg, provider.Target as FormTitleSettings);
                }

            }
         
        }

        public void UnRegisterContext(string contextId)
        {
            ContextProviderRegistration.UnregisterProvider(contextId);
        }

   
    }


}
