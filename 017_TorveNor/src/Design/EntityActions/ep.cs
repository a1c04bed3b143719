/*
 * Wraps existing action types in subclasses that add the IUserAction interface and pass every
 * constructor argument straight to the base class. AddUserEntityAction is the one class here that
 * subclasses its base without declaring IUserAction. Each class carries [DataContract], and none
 * adds members of its own. The classes don't depend on each other, so each can be changed alone as
 * long as its constructors keep matching the base signatures.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder.FolderUserActions;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// Flow-with-data action marked with IUserAction. The data array and the usePositionalData flag
    /// reach RunFlowWithDataAction unchanged.
    /// </summary>
    [DataContract]
    public class RunUserFlowWithDataAction : RunFlowWithDataAction, IUserAction
    {
        /// <summary>
        /// if you are passing 'true' you will need to pass in the data in the order that the
        /// flow declares its inputs and not the sorted order that the action system does
        /// </summary>
        /// <param name="name"></param>
        /// <param name="description"></param>
        /// <param name="category"></param>
        /// <param name="elementRegistrationID"></param>
        /// <param name="usePositionalData"></param>
        public RunUserFlowWithDataAction(string name, string description, string category, string elementRegistrationID,
            DataPair[] data, bool usePositionalData = false)
            : base(name,description,category,elementRegistrationID, data, usePositionalData)
        {
        }


    }





    /// <summary>
    /// Folder flow action identified by flowId and marked with IUserAction. It adds no behaviour of
    /// its own.
    /// </summary>
    [DataContract]
    public class RunUserFolderFlowAction : RunFolderFlowAction, IUserAction
    {
        public RunUserFolderFlowAction(string name, string description, string category, string flowId)
            : base(name, description, category, flowId)
        { 
        }
    }
    /// <summary>
    /// Provider edit action marked with IUserAction. Its constructors pair either a provider
    /// instance or a GetContextProvider fetcher with either a single edit-complete handler or
    /// separate success and cancel handlers.
    /// </summary>
    [DataContract]
    public class EditUserProviderAction : EditProviderAction, IUserAction
    {
        public EditUserProviderAction(string name, string description, TorveNor.Design.Properties.IContextProvider provider, TorveNor.Design.Properties.ContextProviderEditCompleteEventHandler editComplete)
            : base(name, description, provider, editComplete)
        {
        }

        public EditUserProviderAction(string name, string description, string category, TorveNor.Design.Properties.IContextProvider provider, TorveNor.Design.Properties.ContextProviderEditCompleteEventHandler editComplete)
            : base(name, description, category, provider, editComplete)
        { 
        }

        public EditUserProviderAction(string name, string description, string category, TorveNor.Design.Properties.IContextProvider provider, EditSuccessEventHandler successDelegate, EditCancelEventHandler canceledDelegate)
            : base(name, description, category, provider, successDelegate, canceledDelegate)
        { 
        }

        public EditUserProviderAction(string name, string description, string category, GetContextProvider providerFetcher, EditSuccessEventHandler successDelegate, EditCancelEventHandler canceledDelegate)
            : base(name, description, category, providerFetcher, successDelegate, canceledDelegate)
        { 
        }

        public EditUserProviderAction(string name, string description, string category, GetContextProvider providerFetcher, TorveNor.Design.Properties.ContextProviderEditCompleteEventHandler editComplete)
            : base(name, description, category, providerFetcher, editComplete)
        { 
        }

        /// <summary>
        /// Protected, so only subclasses can build the action without a provider or handlers,
        /// leaving those for the subclass to supply.
        /// </summary>
        protected EditUserProviderAction(string name, string description, string category)
            : base(name, description, category)
        {
        }
    }
    /// <summary>
    /// Adds no interface. forType and title go to AddEntityAction as given, with or without a
    /// category.
    /// </summary>
    [DataContract]
    public class AddUserEntityAction : AddEntityAction
    {
        public AddUserEntityAction(Type forType, string name, string description, string title)
            : base(forType,name,description,title)
        { 
        }

        public AddUserEntityAction(Type forType, string name, string description, string category, string title)
            : base(forType, name, description,category, title)
        {
        }
    }
    /// <summary>
    /// Folder flow group action identified by flowId and marked with IUserAction.
    /// </summary>
    [DataContract]
    public class RunUserFolderFlowGroupAction : RunFolderFlowGroupAction, IUserAction
    {
        public RunUserFolderFlowGroupAction(string name, string description, string category, string flowId)
            : base(name, description, category, flowId)
        {
        }

        /// <summary>
        /// Same as the first constructor, but also forwards entityId to RunFolderFlowGroupAction.
        /// </summary>
        public RunUserFolderFlowGroupAction(string name, string description, string category, string flowId, string entityId)
            : base(name, description, category, flowId, entityId)
        {
        }
    }
}
