using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.DataBroker;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.EventRegistration;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.ServiceLayer.Utilities.State;
using TorveNor.ServiceLayer.Utilities.Cluster;
using TorveNor.ServiceLayer.Utilities.Concurrency;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Entities;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class UserRunFlowWithDataAction : RunFlowWithDataAction, IUserAction
    { 

        /// <summary>
        /// Only forwards every argument to RunFlowWithDataAction; the class adds nothing but the
        /// IUserAction marker. usePositionalData defaults to false.
        /// </summary>
        public UserRunFlowWithDataAction(string name, string description, string category, string elementRegistrationID, DataPair[] data, bool usePositionalData = false) : 
            base(name, description, category, elementRegistrationID, data, usePositionalData)
        {
        }
    }
}
