using System.ServiceModel;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Agent
{
    /// <summary>
    /// Contract for agents that register, pick up instructions and report results, and for the
    /// server side that queues instructions and wakes agents; it also carries the folder, entity
    /// and activation operations of its base interfaces.
    /// </summary>
    [ServiceContract]
	public interface IAgentService : IExtensibleFolderService<TorveNor.ServiceLayer.Services.Agent.AgentData>, IFolderService, IBaseEntityService<Folder>, IBaseEntityActivationService, IAuthenticatedService, IInitializableService, IInitializable
	{
        #region Handshake and Ping
        /// <summary>
        /// Registers the agent.
        /// NOTE: THIS IS DEPRECATED
        /// </summary>
        /// <param name="userContext">The user context.</param>
        /// <param name="agentName">Name of the agent.</param>
        /// <param name="description">The description.</param>
        /// <param name="parentFolderID">The parent folder ID.</param>
        /// <param name="data">The data.</param>
        [OperationContract]
        string RegisterAgent(AbstractUserContext userContext, string agentName, string description, string parentFolderID, TorveNor.ServiceLayer.Services.Agent.AgentData data);

        /// <summary>
        /// Handshake and register the andgent
        /// </summary>
        [OperationContract]
        string Handshake(string agentId, string computerName, string ip, string encryptedData);

        /// <summary>
        /// Updates an agent in the database with the computer name, ip, uuid, mac, and encypted key.
        /// </summary>
        [OperationContract]
        void ReportIdentity(string agentID, string computerName, string uuid, string[] ip, string mac, string agentPublicKey);

        /// <summary>
        /// Pings this server on behalf of an agent.  This will attempt to call the agent and have them request
        /// work.
        /// </summary>
        [OperationContract]
        void Ping(AbstractUserContext userContext, string agentID);

        /// <summary>
        /// The Client calls this Method.
        /// </summary>
        [OperationContract]
        void RespondToPing(AbstractUserContext user, string ipOfAgent, string idOfInstruction, string agentPort, string computerName);
        #endregion

        #region Server Controll Methods
        /// <summary>
        /// Starts an agent's work.  
        /// </summary>
        [OperationContract]
        void InstructAgent(AbstractUserContext userContext, string agentId, AgentInstructions agent);

        /// <summary>
        /// Instructs an agent and returns the result of the execution.  This is used as a proof of concept only.  The user needs to decide what data they want to send back (even if it is a TON of data) and what kind of operations they want to run.
        /// </summary>
        [OperationContract]
        DataPair[] InstructAgentSync(AbstractUserContext userContext, string agentId, AgentInstructions agent);

        /// <summary>
        /// Starts an agent's work with the wakeup on the specified date/time. 
        /// Wakeup DataTime is the same as the InstructionResult DateTime and 
        /// by implication not the wakup for when we pick up an intstruction.
        /// </summary>
        [OperationContract]
        void InstructAgentWithDelayedWakeup(AbstractUserContext userContext, string agentId, AgentInstructions instructions, DateTime? wakeupDateTimeIfNotPickedUp);
        /// <summary>
        /// This sets the agent Instruction wakeup time to null. 
        /// This indicates no early wakeup, but will still be 
        /// noticed on the normal wakeups.
        /// </summary>
        [OperationContract]
        void InstructAgentWithoutWakeup(AbstractUserContext userContext, string agentId, AgentInstructions instructions);
        
        /// <summary>
        /// Queues an instruction for the given agent to run the flow identified by flowId.
        /// </summary>
        [OperationContract]
        void InstructAgentToRunFlow(AbstractUserContext context, string agentId, string flowId);
        #endregion

        #region Client Reporting Methods
        /// <summary>
        /// Gets all the instructions for this agent.
        /// </summary>
        [OperationContract]
        AgentInstructions[] GetInstructions(AbstractUserContext userContext, AgentInstructionsRequest request);

        /// <summary>
        /// Lets an agent report its state using the same request shape it sends to GetInstructions.
        /// </summary>
        [OperationContract]
        void PostAgentStatus(AbstractUserContext userContext, AgentInstructionsRequest request);
        
        /// <summary>
        /// Returns an xml file stream of what this agent should be set to.
        /// </summary>
        [OperationContract]
        string GetAgentDefinitionForClient(AbstractUserContext userContext, string agentId);

        /// <summary>
        /// Attaches a FileData to the agent.
        /// </summary>
        [OperationContract]
        string UploadDocument(AbstractUserContext userContext, string agentId, TitleDescriptionAndFile document);

        /// <summary>
        /// Posts the result of an agent instruction.
        /// </summary>
        [OperationContract]
        void PostResult(AbstractUserContext userContext, string agentId, string instructionId, AgentInstructionsResult r);

        /// <summary>
        /// Posts a timeout for an agent instruction.
        /// </summary>
        [OperationContract]
        void PostTimeout(AbstractUserContext userContext, string agentId, string instructionId);

        /// <summary>
        /// Posts an error for an instruction.
        /// </summary>
        [OperationContract]
        void PostError(AbstractUserContext userContext, string agentId, string instructionId, string errorDetails);

        /// <summary>
        /// Post a "start" notice for an instruction.
        /// </summary>
        [OperationContract]
        void PostStart(AbstractUserContext userContext, string agentId, string instructionId);

        /// <summary>
        /// Post an "end" notice for an instruction.
        /// </summary>
        [OperationContract]
        void PostEnd(AbstractUserContext userContext, string agentId, string instructionId);

        /// <summary>
        /// Posts a status message for an instruction.
        /// </summary>
        [OperationContract]
        void PostStatus(AbstractUserContext userContext, string agentId, string instructionId, DateTime statusDateTime, string statusMessage);


        /// <summary>
        /// Asks the server to wake the named agent so it polls for work ahead of its normal
        /// schedule.
        /// </summary>
        [OperationContract]
        void SendWakeup(AbstractUserContext userContext, string wakeupAgentId);
        			
			/// <summary>
			/// Subscribes the wakeup agent to events raised for the given user; the DeRegister call
			/// below removes the same pairing.
			/// </summary>
			[OperationContract]
			void RegisterClientEventWakeupForUser(AbstractUserContext userContext, string wakeupAgent, string userId);

            [OperationContract]
            void DeRegisterClientEventWakeupForUser(AbstractUserContext userContext, string wakeupAgent, string userId);

			/// <summary>
			/// Subscribes the wakeup agent to a set of event ids; pass the same ids to
			/// DeRegisterClientEventWakeupForEvents to undo it.
			/// </summary>
			[OperationContract]
			void RegisterClientEventWakeupForEvents(AbstractUserContext userContext, string wakeupAgent, string[] eventIds);

            [OperationContract]
            void DeRegisterClientEventWakeupForEvents(AbstractUserContext userContext, string wakeupAgent, string[] eventIds);

        /// <summary>
        /// Returns the events the agent is registered for as key/value pairs.
        /// </summary>
        [OperationContract]
        DataPair[] GetEventsForAgent(AbstractUserContext userContext, string agentID);

        /// <summary>
        /// Adds one event to the set that GetEventsForAgent reports for this agent.
        /// </summary>
        [OperationContract]
        void RegisterAgentForEvent(AbstractUserContext userContext, string agentID, TorveNor.ServiceLayer.Services.Agent.AgentEvents agentEvent);

        /// <summary>
        /// Requests a downloadable agent by folder Id.  This folder will only have Agents under it.
        /// </summary>
        [OperationContract]
        FileData RequestAgentDownload(AbstractUserContext userContext, string parentFolderId);
        #endregion

        #region GetAgentInstructions by code
        /// <summary>
        /// Gets an instruction by Id.
        /// </summary>
        [OperationContract]
        AgentInstructions GetAgentInstructionsById(AbstractUserContext userContext, string agentInstructionsId);

        /// <summary>
        /// For the specified agent instructions id, gets the data that was passed back from the agent in the result data.	
        /// </summary>
        [OperationContract]
        object GetAgentInstructionsData(AbstractUserContext userContext, string agentInstructionsId, string key);

        /// <summary>
        /// For the specified agent instructions id, gets the error that was passed back by the agent in the result data.
        /// </summary>
        [OperationContract]
        string GetAgentInstructionsError(AbstractUserContext context, string agentInstructionsId);

        /// <summary>
        /// Agents are returned as Folder records, matching the IBaseEntityService&lt;Folder&gt;
        /// base contract.
        /// </summary>
        [OperationContract]
        Folder[] GetAllAgents(AbstractUserContext context);
        #endregion
    }
}
