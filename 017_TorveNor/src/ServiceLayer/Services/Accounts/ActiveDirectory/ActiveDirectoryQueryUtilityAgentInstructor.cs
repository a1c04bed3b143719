/*
 * Asks a remote agent to run Active Directory lookups and waits for its reply. Every method
 * follows the same path. It creates an instruction id and packs its inputs as named DataPairs,
 * with server.ServerId first under "_server_id". It sends the instruction through
 * AgentService.Instance.InstructAgentSync, under a new SystemUserContext, to the agent in
 * server.AgentId. It then takes one named pair from the reply and casts its OutputValue to the
 * expected type. No state is kept between calls, so the methods can be called in any order.
 */
using TorveNor;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Linq;
using TorveNor.ServiceLayer.Services.Agent;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory.ADSearchDataTypes;

namespace TorveNor.ServiceLayer.Services.Accounts.ActiveDirectory
{
    /// <summary>
    /// Stateless and static; each method builds one instruction, makes one blocking round trip to
    /// the agent and ends with that reply.
    /// </summary>
    public static class ActiveDirectoryQueryUtilityAgentInstructor
    {
        /// <summary>
        /// Sends the group together with rangeIndex and reads the reply from "__userSearchResult".
        /// The reply and the found pair are used without a null check, so a reply lacking that pair
        /// ends in a NullReferenceException rather than a null return.
        /// </summary>
        internal static ADUserSearchResult InternalGetUsersInGroupAgent(PortableActiveDirectoryServerRegistation server, ActiveDirectoryMember group, int rangeIndex)
        {
            string id = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = string.Format("AD Get Users in Group: {0}", group.Name),
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.ADGetUsersInGroup",
                Data = new DataPair[]
                {
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("__groupObject", group),
                    new DataPair("__rangeIndex", rangeIndex),
                }
            };

            LogConstants.LDAP.Debug("Sending request to agent");

            // Blocks until the agent returns; the handler type chosen above decides which lookup
            // runs.
            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");
            
            // FirstOrDefault keeps only the first pair with this name, so any later duplicate is
            // ignored.
            DataPair dp = returnValues.FirstOrDefault((x) => x.Name == "__userSearchResult");

            LogConstants.LDAP.Warn("Got result: {0}", dp);

            // An explicit cast: a null OutputValue gives null, and a value of another type throws
            // InvalidCastException.
            return (ADUserSearchResult)dp.OutputValue;
        }
        /// <summary>
        /// Runs a search below the parent with the given filter; "_is_org_search" is always sent as
        /// true.
        /// </summary>
        internal static ActiveDirectoryMember[] InternalGetActiveDirectoryMembersFromParent(PortableActiveDirectoryServerRegistation server, string parent, string filterString, int maxSizeOfResult)
        {
            string id = Guid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = string.Format("Search Request: {0}, Parent: {1}", filterString, parent),
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.ADSearchHandler",
                Data = new DataPair[]{
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("_base_string", filterString),
                    new DataPair("_parent_string", parent),
                    new DataPair("_is_org_search", true),
                }
            };

            LogConstants.LDAP.Debug("Sending to agent with server id = {0}", server.ServerId);
            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");
                
            DataPair dp = returnValues.FirstOrDefault((x) => x.Name == "Results");

            // Unlike most methods here, a missing "Results" pair or a null value returns null
            // instead of throwing, so callers must check for null.
            if (dp != null && dp.OutputValue != null)
            {
                LogConstants.LDAP.Debug("Got result from agent and login ok.");

                return (ActiveDirectoryMember[])dp.OutputValue;
            }

            return null;
        }
        /// <summary>
        /// Sends the object id under "__groupObject" and reads the answer back from the same key
        /// name.
        /// </summary>
        internal static ADGroupSearchResult GetGroupByObjectIdAgent(PortableActiveDirectoryServerRegistation server, string objectId)
        {
            LogConstants.LDAP.Debug("Preparing Agent Instruction to get Group by object Id.");
            string id = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = string.Format("Get Group by Object Id: {0}", objectId),
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.GetGroupByObjectId",
                Data = new DataPair[]
                {
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("__groupObject", objectId),
                }
            };

            LogConstants.LDAP.Debug("Sending request to agent");

            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");
                
            DataPair dp = null;
            // Guards a null reply array and null entries, so the method returns null when the
            // reply is empty, missing or lacks the pair.
            if (returnValues != null)
            {
                dp = returnValues.FirstOrDefault((x) => x != null && x.Name == "__groupObject");
            }

            LogConstants.LDAP.Warn("Got result: {0}", dp);

            // The cast applies to dp?.OutputValue; a missing pair or a null value gives null, and
            // a value of another type still throws InvalidCastException.
            return (ADGroupSearchResult)dp?.OutputValue ?? null;
        }
        /// <summary>
        /// Asks for groups matching groupFilter and returns one ADGroupSearchResult taken from
        /// "__groupObject".
        /// </summary>
        internal static ADGroupSearchResult GetGroups(PortableActiveDirectoryServerRegistation server, string groupFilter)
        {
            LogConstants.LDAP.Debug("Preparing Agent Instruction to get Groups by filter.");
            string id = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = string.Format("Get Groups by Filter Id: {0}", groupFilter),
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.GetADGroups",
                Data = new DataPair[]
                {
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("__filterString", groupFilter),
                }
            };

            LogConstants.LDAP.Debug("Sending request to agent");

            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");

            // No null checks here: a null reply or a missing "__groupObject" pair throws rather
            // than returning null.
            DataPair dp = returnValues.FirstOrDefault((x) => x.Name == "__groupObject");

            LogConstants.LDAP.Warn("Got result: {0}", dp);

            return (ADGroupSearchResult)dp.OutputValue;
        }

        /// <summary>
        /// Fetches users changed since lastUSNValue, one range at a time, chosen by rangeIndex.
        /// optionalOrgUnit is sent as given, null included, and how the agent uses it isn't decided
        /// here.
        /// </summary>
        internal static ADUserSearchResult InternalGetUsersSinceLastUSNAgent(PortableActiveDirectoryServerRegistation server, long lastUSNValue, int rangeIndex, string optionalOrgUnit)
        {
            LogConstants.LDAP.Debug("Preparing Agent Instruction to get Set of AD Users for Sync.");
            string id = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = string.Format("AD Get Users since Last USN: {0}", lastUSNValue),
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.GetUsersSinceLastUSN",
                Data = new DataPair[]
                {
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("__lastUSNVal", lastUSNValue),
                    new DataPair("__rangeIndex", rangeIndex),
                    new DataPair("__optOrgUnit", optionalOrgUnit)
                }
            };

            LogConstants.LDAP.Debug("Sending request to agent");

            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");
            
            // Reads the same "__userSearchResult" key as InternalGetUsersInGroupAgent and has the
            // same lack of null checks.
            DataPair dp = returnValues.FirstOrDefault((x) => x.Name == "__userSearchResult");

            LogConstants.LDAP.Warn("Got result: {0}", dp);

            return (ADUserSearchResult)dp.OutputValue;
        }

        /// <summary>
        /// Looks up one user by the account name passed in, sent under "_domainuser".
        /// </summary>
        internal static ActiveDirectoryMember GetUserDetail(PortableActiveDirectoryServerRegistation server, string UserSAMAcctName)
        {
            LogConstants.LDAP.Debug("Preparing Agent Instruction to Get User Detail for {0}.", UserSAMAcctName);
            string id = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = "AD Get Users " + UserSAMAcctName +  " OUs",
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.GetUserDetail",
                Data = new DataPair[]
                {
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("_domainuser", UserSAMAcctName),
                }
            };

            LogConstants.LDAP.Debug("Sending request to agent");

            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");

            // The reply key matches the user searches above, but the value is cast to a single
            // ActiveDirectoryMember, not to ADUserSearchResult.
            DataPair dp = returnValues.FirstOrDefault((x) => x.Name == "__userSearchResult");

            LogConstants.LDAP.Warn("Got result: {0}", dp);

            return (ActiveDirectoryMember)dp.OutputValue;
        }

        /// <summary>
        /// The only public method. It sends the whole array of group DNs in one instruction, so any
        /// number of names costs a single round trip.
        /// </summary>
        public static ADNameValuePairResult[] GetGroupIdsByGroupNames(PortableActiveDirectoryServerRegistation server, string[] groupDNs)
        {
            LogConstants.LDAP.Debug("Preparing Agent Instruction to get Group Id by DN.");
            string id = TorveNor.Utilities.SequentialGuid.NewGuid().ToString();

            AgentInstructions instructions = new AgentInstructions()
            {
                Id = id,
                EntityName = "Get Group Ids by Object DNs",
                MustBeCompletedBy = DateUtilities.Now(),
                Priority = 200,
                AgentInstructionHanlderType = "Decisions.Agent.Handlers.Authentication.GetGroupIdsByDNs",
                Data = new DataPair[]
                {
                    new DataPair("_server_id", server.ServerId),
                    new DataPair("__groupObject", groupDNs),
                }
            };

            LogConstants.LDAP.Debug("Sending request to agent");

            DataPair[] returnValues = AgentService.Instance.InstructAgentSync(new SystemUserContext(), server.AgentId, instructions);
            LogConstants.LDAP.Debug("Agent returned result");
            
            DataPair dp = null;
            // Same null-tolerant lookup as GetGroupByObjectIdAgent: a null reply, null entries or
            // a missing pair all lead to a null result.
            if (returnValues != null)
            {
                dp = returnValues.FirstOrDefault((x) => x != null && x.Name == "__groupObject");
            }

            LogConstants.LDAP.Warn("Got result: {0}", dp);

            // A value that is not an ADNameValuePairResult[] throws InvalidCastException;
            // otherwise the caller gets the array or null.
            return (ADNameValuePairResult[])dp?.OutputValue ?? null;
        }
    }
}
