using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TorveNor.ServiceLayer.Agent
{
    public class AgentAuthenticationHelper
    {
        /// <summary>
        /// Sends the credentials to every agent and polls until one agent returns a result, for at
        /// most 5 minutes. Returns true only if that answer is true. With no agents it returns false
        /// at once.
        /// </summary>
        public static bool DoAuth(string domain, string username, string password)
        {
            SystemUserContext userContext = new SystemUserContext();

            Folder[] agents = AgentService.Instance.GetAllAgents(userContext);

            List<string> agentInstructionIds = new List<string>();
            foreach(Folder folder in agents)
            {
                var id = SequentialGuid.NewGuid().ToString();

                agentInstructionIds.Add(id);
                AgentInstructions instruction = new AgentInstructions()
                {
                    Id = id,
                    MustBeCompletedBy = DateUtilities.FastNow(),
                    Priority = 1,
                    AgentInstructionHanlderType = "Decisions.Agent.Handlers.LDAPAD.ADAuthHandler",
                    Data = new DataPair[] {
                    new DataPair("Domain", domain),
                    new DataPair("UserName", username),
                    new DataPair("Password", password),
                }
                };
                AgentService.Instance.InstructAgent(userContext, folder.FolderID, instruction);
            }
            
            bool found = false;
            DateTime giveUpAt = DateUtilities.FastNow().AddMinutes(5);

            // The loop exits after the first readable result, whether valid or not. While no agent
            // has answered, it keeps polling until giveUpAt, then returns false.
            while (!found && agentInstructionIds.Count > 0 && DateUtilities.FastNow() < giveUpAt)
            {
                foreach (String id in agentInstructionIds)
                {
                    try
                    {
                        // Throws while the agent has not yet stored a result; the catch waits 2
                        // seconds per failed id before trying again.
                        bool isUserValid = (bool)AgentService.Instance.GetAgentInstructionsData(userContext, id, "IsUserValid");

                        // Set before checking the value, so a first answer of false stops polling
                        // even if other agents have not replied.
                        found = true;
                        if (isUserValid)
                        {
                            return true;
                        }
                    }
                    catch
                    {
                        Thread.Sleep(2000);
                    }
                }
            }

            return false;
        }
    }
}
