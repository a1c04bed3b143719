using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
#if NETCORE
using Microsoft.AspNetCore.Http;
#else
using System.Web;
using TorveNor.ServiceLayer.Services.ContextData;
#endif

namespace TorveNor.Design.Flow
{
	public class PostToFlowBehavior : DefaultFlowBehavior, ISaveAwareFlowBehavior, IContextProviderFlowBehavior
    {
        public override bool HideServiceSettings
        {
            get { return true; }
        }

        public override void OnBehaviorAssigned(Flow f)
        {
            f.Input = new FlowInputDataDescription[] { 
                new FlowInputDataDescription("CallData", false, false, new QuameVex(typeof(HttpPostData)))
            };
            if (!string.IsNullOrEmpty(f.Id)){
                var reg = BaseORMEntity.Fetch<ElementRegistration>(f.Id);
                reg.ExtensionData = new PostToFlowExtensionData();
                reg.Store();
            }
           
            base.OnBehaviorAssigned(f);
        }
        //Hide the Flow Input section since we always require some  data at a minimum.
        public override bool ShowFlowInputs
        {
            get { return false; }
        }

        public override string Name
        {
            get { return "Post To Flow Handler"; }
        }

        public override bool IsUserSettable
        {
            get { return true; }
        }

        public override string GetDescription()
        {
            return "Post to Flow is a very special behavior that allows completely arbitrary data to be sent to a flow via a POST or GET. "
                + "This data does not have to conform to the normal contract that you get from looking at a flow through the \"View Integration Details\" page. "
                + "A flow using this behavior can operate as a named user in Decisions and therefore calls to this flow do not even have to specify a user's credentials. "
                + "This is a very flexible flow behavior, and as the flow author you will have to handle the \"Call Data\" flow variable and make use of it in your flow.";
        }

        public TorveNor.Design.Properties.IContextProvider GetContextProvider(Flow flow)
        {
            if (flow.Source != null && flow.Source.ExtensionData != null)
            {
                BlenderContextProvider BCP = new BlenderContextProvider();
                BCP.AddProvider(new ReflectionContextProvider(flow));
                BCP.AddProvider(new ReflectionContextProvider(flow.Source.ExtensionData));
                return BCP;
            }
            return new ReflectionContextProvider(flow);
        }

        public void OnSave(ElementRegistration elementRegistration, Flow flow)
        {
            if (elementRegistration.ExtensionData == null
                || !(elementRegistration.ExtensionData is PostToFlowExtensionData))
            {
              elementRegistration.ExtensionData = new PostToFlowExtensionData();
            }
        }

        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow flow)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            PostToFlowExtensionData extensionData = new PostToFlowExtensionData();
            extensionData.EntityId = flow.Id;
			if(elementRegistration.ExtensionData is PostToFlowExtensionData)
			{
		        extensionData = (PostToFlowExtensionData)elementRegistration.ExtensionData;
		        extensionData.EntityId = flow.Id;
			}
                
            string fullUriPath = string.Format("{0}/{1}", PortalHelper.MakePortalUrl("PostDataToFlow"), Uri.EscapeUriString(elementRegistration.GetFullElementPath() ?? string.Empty));
            actions.Add(new GetStringAction("Get URL with Flow Path", "Get URL with Flow Path", new InvokeServiceParamMethod<string>(NullMeth), "URL with Flow Path", "URL with Flow Path", fullUriPath, GetTextType.ShortText) { AllowGroupActions = false, OkActionName = "DONE", CancelActionName = null, ShowCopyText = true });
            
            //Flow id...
            string flowIdUriPath = string.Format("{0}/?FlowId={1}", PortalHelper.MakePortalUrl("PostDataToFlow"), elementRegistration.ComponentRegistrationId ?? string.Empty);
            actions.Add(new GetStringAction("Get URL with Flow ID", "Get URL with Flow ID", new InvokeServiceParamMethod<string>(NullMeth), "URL with Flow ID", "URL with Flow ID", flowIdUriPath, GetTextType.ShortText) { AllowGroupActions = false, OkActionName = "DONE", CancelActionName = null, ShowCopyText = true });

            var aliases = TorveNor.ServiceLayer.Services.Aliases.EntityAliasService.Instance.GetEntityAliases(new SystemUserContext(), elementRegistration.ComponentRegistrationId) ?? new string[0];
            string flowAlias = aliases.FirstOrDefault(a => !string.IsNullOrEmpty(a));
            if (!string.IsNullOrEmpty(flowAlias))
            {
                //Flow alias...
                string flowAliasUriPath = string.Format("{0}/?FlowAlias={1}", PortalHelper.MakePortalUrl("PostDataToFlow"), flowAlias ?? string.Empty);
                actions.Add(new GetStringAction("Get URL with Flow Alias", "Get URL with Flow Alias", new InvokeServiceParamMethod<string>(NullMeth), "URL with Flow Alias", "URL with Flow Alias", flowAliasUriPath, GetTextType.ShortText) { AllowGroupActions = false, OkActionName = "DONE", CancelActionName = null, ShowCopyText = true });
            }
            
            //Results as JSON setting...
            actions.Add(new EditObjectAction(typeof(PostToFlowExtensionData), "Edit Post Settings", "", null, "Edit Post Settings", extensionData, SaveExtensionData) { OkActionName = "SAVE", CancelActionName = null });

           return actions.ToArray();
        }

        void SaveExtensionData(AbstractUserContext usercontext, object obj)
        {
            PostToFlowExtensionData data = (PostToFlowExtensionData)obj;
            ElementRegistration reg = ConfigurationStorageService.GetInternal(new SystemUserContext(), data.EntityId, false);
            reg.ExtensionData = data;
            ConfigurationStorageService.Instance.Save(new SystemUserContext(), reg);
        }

        void NullMeth(AbstractUserContext usercontext, string entityid, string answer) { }

        public override ValidationIssue[] RunFlowValidation(Flow flow)
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            issues.AddRange(base.RunFlowValidation(flow));
            PostToFlowExtensionData data = (PostToFlowExtensionData)flow.GetElementRegistration().ExtensionData;

            if (data?.ResultsAsJSON == false)
            {
                FlowStep[] endSteps = flow.GetStepsOfType(typeof(EndStep));

                if (endSteps != null && endSteps.Length > 0)
                {
                    foreach (FlowStep eS in endSteps)
                    {
                        EndStep endStep = (EndStep)eS.WrappedStep;
                        if (endStep.InputData != null && endStep.InputData.Length > 1)
                            issues.Add(new ValidationIssue(eS, eS.Name + " should not have more than one result unless you enable results as JSON", eS.Name + " is not allowed to have multiple results" +
                                " unless you change the properties of your PostToFlowBehavior and have the results automatically converted to JSON or XML.", BreakLevel.Fatal));
                    }
                }
            }

            return issues.ToArray();
        }
    }
}
