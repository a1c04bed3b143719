/*
 * Run-flow-with-data action that is also marked as an IUserAction. It adds no members of its own.
 */
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System.Runtime.Serialization;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor;
using TorveNor.Data.ORMapper;

namespace TorveNor.Design.EntityActions
{
    [DataContract]
    public class UserRunFlowWithDataAction : RunFlowWithDataAction, IUserAction
    { 

        /// <summary>
        /// Passes every argument unchanged to RunFlowWithDataAction. Positional data stays off
        /// unless a caller passes true.
        /// </summary>
        public UserRunFlowWithDataAction(string name, string description, string category, string elementRegistrationID, DataPair[] data, bool usePositionalData = false) : 
            base(name, description, category, elementRegistrationID, data, usePositionalData)
        {
        }
    }
}
