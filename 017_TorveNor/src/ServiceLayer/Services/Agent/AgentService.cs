using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Agent;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.Agent
{
	/// <summary>
	/// Server side of the agents: an agent is a folder with AgentFolderBehavior. Instructions are
	/// queued per agent until the agent posts their result; the state of an instruction tells
	/// callers polling by its id whether it is done.
	/// </summary>
	public class AgentService
	{
		/// <summary>
		/// How long InstructAgentSync waits for the agent's result before the instruction fails.
		/// </summary>
		private static readonly TimeSpan SYNC_WAIT_TIME = TimeSpan.FromMinutes(5);

		private static AgentService instance;
		private static readonly object instanceLock = new object();

		private readonly ConcurrentDictionary<string, AgentInstructions> instructions = new ConcurrentDictionary<string, AgentInstructions>();
		private readonly ConcurrentDictionary<string, ConcurrentQueue<AgentInstructions>> agentQueues = new ConcurrentDictionary<string, ConcurrentQueue<AgentInstructions>>();
		private readonly ConcurrentDictionary<string, string> errors = new ConcurrentDictionary<string, string>();
		private readonly ConcurrentDictionary<string, ManualResetEventSlim> waitHandles = new ConcurrentDictionary<string, ManualResetEventSlim>();
		private readonly ConcurrentDictionary<string, DateTime> modifiedDates = new ConcurrentDictionary<string, DateTime>();

		public static AgentService Instance
		{
			get
			{
				if (instance == null)
				{
					lock (instanceLock)
					{
						if (instance == null)
							instance = new AgentService();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// All folders whose behavior is AgentFolderBehavior.
		/// </summary>
		public Folder.Folder[] GetAllAgents(AbstractUserContext context)
		{
			return new ORM<Folder.Folder>().Fetch(new WhereCondition[] {
				new FieldWhereCondition("folder_behavior_type", QueryMatchType.Equals, typeof(AgentFolderBehavior).FullName)
			});
		}

		/// <summary>
		/// The folder with this id, whatever its behavior; null when there is none.
		/// </summary>
		public Folder.Folder GetByID(AbstractUserContext userContext, string id)
		{
			return FolderService.Instance.GetByID(userContext, id);
		}

		/// <summary>
		/// Queues the instructions for the agent; an instruction without an id gets a new one.
		/// </summary>
		public void InstructAgent(AbstractUserContext userContext, string agentId, AgentInstructions agent)
		{
			if (string.IsNullOrEmpty(agentId))
				throw new ArgumentNullException("agentId");
			if (agent == null)
				throw new ArgumentNullException("agent");

			if (string.IsNullOrEmpty(agent.Id))
				agent.Id = Guid.NewGuid().ToString();
			agent.State = AgentInstructions.STATE_QUEUED;

			this.instructions[agent.Id] = agent;
			this.modifiedDates[agent.Id] = DateUtilities.FastNow();
			this.waitHandles.GetOrAdd(agent.Id, id => new ManualResetEventSlim(false));
			this.agentQueues.GetOrAdd(agentId, id => new ConcurrentQueue<AgentInstructions>()).Enqueue(agent);
			LogConstants.AGENT.Debug("Instructions [{0}] queued for agent [{1}]", agent.Id, agentId);
		}

		/// <summary>
		/// Queues the instructions and waits for the agent's result data. Throws when the agent
		/// reports a failure or does not answer in time.
		/// </summary>
		public DataPair[] InstructAgentSync(AbstractUserContext userContext, string agentId, AgentInstructions agent)
		{
			this.InstructAgent(userContext, agentId, agent);

			ManualResetEventSlim waitHandle;
			if (this.waitHandles.TryGetValue(agent.Id, out waitHandle) && !waitHandle.Wait(SYNC_WAIT_TIME))
			{
				this.Fail(agent.Id, string.Format("Agent {0} did not answer instructions {1} in time", agentId, agent.Id));
			}

			if (agent.State == AgentInstructions.STATE_FAILED)
				throw new LoggedException(this.GetAgentInstructionsError(userContext, agent.Id));

			return agent.ResultData ?? new DataPair[0];
		}

		/// <summary>
		/// Hands the agent the instructions queued for it and marks them sent.
		/// </summary>
		public AgentInstructions[] GetInstructions(AbstractUserContext userContext, string agentId)
		{
			ConcurrentQueue<AgentInstructions> queue;
			if (!this.agentQueues.TryGetValue(agentId, out queue))
				return new AgentInstructions[0];

			AgentInstructions next;
			List<AgentInstructions> result = new List<AgentInstructions>();
			while (queue.TryDequeue(out next))
			{
				next.State = AgentInstructions.STATE_SENT_TO_AGENT;
				this.modifiedDates[next.Id] = DateUtilities.FastNow();
				result.Add(next);
			}
			return result.OrderByDescending(i => i.Priority).ToArray();
		}

		public AgentInstructions GetAgentInstructionsById(AbstractUserContext userContext, string agentInstructionsId)
		{
			AgentInstructions result;
			this.instructions.TryGetValue(agentInstructionsId, out result);
			return result;
		}

		/// <summary>
		/// The value of the result pair named key; null when there is no such instruction or pair.
		/// </summary>
		public object GetAgentInstructionsData(AbstractUserContext userContext, string agentInstructionsId, string key)
		{
			AgentInstructions agentInstructions = this.GetAgentInstructionsById(userContext, agentInstructionsId);
			if (agentInstructions == null || agentInstructions.ResultData == null)
				return null;

			DataPair pair = agentInstructions.ResultData.FirstOrDefault(p => p.Name == key);
			return pair == null ? null : pair.OutputValue;
		}

		public string GetAgentInstructionsError(AbstractUserContext context, string agentInstructionsId)
		{
			string error;
			this.errors.TryGetValue(agentInstructionsId, out error);
			return error;
		}

		/// <summary>
		/// Records the agent's result on the instructions and completes them.
		/// </summary>
		public void PostResult(AbstractUserContext userContext, string agentId, string instructionId, AgentInstructionsResult r)
		{
			AgentInstructions agentInstructions = this.GetAgentInstructionsById(userContext, instructionId);
			if (agentInstructions == null)
			{
				LogConstants.AGENT.Warn("Result posted by agent [{0}] for unknown instructions [{1}]", agentId, instructionId);
				return;
			}

			agentInstructions.ResultData = r == null ? null : r.Data;
			agentInstructions.ClientIdSentResult = agentId;
			agentInstructions.State = AgentInstructions.STATE_COMPLETE;
			this.modifiedDates[instructionId] = DateUtilities.FastNow();
			this.Release(instructionId);
		}

		/// <summary>
		/// Forgets the instructions that are Complete or Failed and were last changed before the
		/// given time, with their errors; returns how many went.
		/// </summary>
		public int DeleteFinishedInstructions(DateTime modifiedBefore)
		{
			int deleted = 0;
			foreach (AgentInstructions agentInstructions in this.instructions.Values.ToArray())
			{
				DateTime modified;
				if ((agentInstructions.State != AgentInstructions.STATE_COMPLETE && agentInstructions.State != AgentInstructions.STATE_FAILED)
					|| !this.modifiedDates.TryGetValue(agentInstructions.Id, out modified) || modified >= modifiedBefore)
					continue;

				AgentInstructions removed;
				string error;
				if (this.instructions.TryRemove(agentInstructions.Id, out removed))
					deleted++;
				this.modifiedDates.TryRemove(agentInstructions.Id, out modified);
				this.errors.TryRemove(agentInstructions.Id, out error);
			}
			return deleted;
		}

		private void Fail(string instructionId, string error)
		{
			AgentInstructions agentInstructions;
			if (this.instructions.TryGetValue(instructionId, out agentInstructions))
				agentInstructions.State = AgentInstructions.STATE_FAILED;
			this.modifiedDates[instructionId] = DateUtilities.FastNow();
			this.errors[instructionId] = error;
			LogConstants.AGENT.Error(error);
			this.Release(instructionId);
		}

		private void Release(string instructionId)
		{
			ManualResetEventSlim waitHandle;
			if (this.waitHandles.TryRemove(instructionId, out waitHandle))
				waitHandle.Set();
		}
	}
}
