/*
 * Drives the Execute Flow dialog. It creates an AddFlowMessageObject bound to a fresh composite
 * provider, hands that same provider to the editor, and on save posts the entered flow input as a
 * queue message. GetValue must run before CreateContextProvider, since myProvider is only assigned
 * there. When posting fails, a BusinessRuleException reports it to the caller.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Containers
{
    [DataContract]
    public sealed class AddFlowMessageObjectAction : EditObjectAction
    {
        private Design.Properties.CompositeContextProvider myProvider;

        public AddFlowMessageObjectAction(string name, string description) : base(name, description, string.Empty, name)
        {
            // Ties the action to the nested editing type and keeps that type's name alongside it.
            ForType = typeof(ContainersFolderBehavior.AddFlowMessageObject);
            ForTypeName = ForType.Name;
        }

        protected override object GetValue(AbstractUserContext userContext)
        {
            // A new provider is created on each call, so every dialog starts without the flow
            // input section, which is added only once a flow is chosen.
            myProvider = new Design.Properties.CompositeContextProvider();
            var addFlow = new ContainersFolderBehavior.AddFlowMessageObject(myProvider);
            return addFlow;
        }

        protected override Design.Properties.IContextProvider CreateContextProvider(object obj)
        {
            return myProvider;
        }

        protected override void OnContextEditCompleted(Design.Properties.IContextProvider sender, Design.Properties.ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == Design.Properties.EditCompleteType.Saved)
            {
                var compositeSender = sender as Design.Properties.CompositeContextProvider;
                if (compositeSender != null)
                {
                    // These names must match the ones the object registers: "Message Setup" in its
                    // constructor and "Flow Input Data" once a flow is picked. If no flow was
                    // chosen, the second lookup is null and the save posts nothing.
                    var mainForm = compositeSender.GetProvider("Message Setup") as Design.Properties.ReflectionContextProvider;
                    if (mainForm != null)
                    {
                        var dataForm = compositeSender.GetProvider("Flow Input Data") as Design.Properties.DynamicObjectContextProvider;
                        if (dataForm != null)
                        {
                            var addFlow = mainForm.Target as ContainersFolderBehavior.AddFlowMessageObject;
                            if (addFlow != null)
                            {
                                var data = dataForm.Target.Data;

                                // AddMessage returns false when a setting is blank or the queue
                                // name has no match.
                                if (!addFlow.AddMessage(data))
                                {
                                    throw new BusinessRuleException("Message could not be added to queue!");
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
