/*
 * Exposes the thread job queues to reporting and to entity lookup. ThreadJobsDataSource feeds the
 * snapshot from ThreadJobService.AllJobs into a report registered as Thread Jobs, with each row
 * keyed by JobId. JobsInQueue wraps one queued job and offers actions on it.
 * ThreadJobPlatformEntityFetcher turns a JobId back into such a row once Initialize has registered
 * it for the JobsInQueue type.
 */
#region Using Directives

using TorveNor.Design.Report;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

#endregion

namespace TorveNor
{

    [AutoRegisterReportElement("Thread Jobs", new string[] { "Infrastructure" })]
    public class ThreadJobsDataSource : ObjectCustomDataSource<JobsInQueue>, IReportFilterActionProvider
    {
        public override object[] GetObjectsForReport()
        {
            object[] jobs = ThreadJobService.AllJobs;
            return jobs;
        }

        public override bool FlattenRelatedObjects
        {
            get
            {
                return false;
            }
        }

        // The as cast yields null when the JobId cell is not a string, for example when it holds
        // DBNull.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[] { new EntityReportAction(typeof(JobsInQueue), data["JobId"] as string) };
        }

        public string[] GetKeyFields()
        {
            return new string[] { "JobId" };
        }
    }

    public class JobsInQueue : IPlatformEntity
    {
        /// <summary>
        /// Kept so the entity actions can run or remove the real job rather than the copied report
        /// fields.
        /// </summary>
        private readonly IThreadJob job;

        public JobsInQueue(IThreadJob job)
        {
            this.job = job;
        }

        public DateTime ScheduledWhen
        {
            get;
            set;
        }
        public int Order
        {
            get;
            set;
        }

        public string JobType
        {
            get;
            set;
        }

        public string JobId
        {
            get;
            set;
        }

        public string QueueName
        {
            get;
            set;
        }

        public string JobDescription
        {
            get;
            set;
        }

        public bool IsCurrent
        {
            get;
            set;
        }

        public string State
        {
            get;
            set;
        }

        public string GetEntityShortName()
        {
            return "Thread Job";
        }

        public string GetEntityDescription()
        {
            return "";
        }

        public BaseActionType[] GetEntityActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            var actions = new List<BaseActionType>();
            // Runs the wrapped job inside the action itself; nothing here removes its queued
            // entry, so it stays scheduled.
            actions.Add(new SimpleAction("Run Now", null, () =>
            {
                job.Run();
            }
            ));
            // Clear Job is offered only when IsCurrent is false.
            if (!IsCurrent)
            {
                actions.Add(new SimpleAction("Clear Job", null, () =>
                {
                    try
                    {
                        // After ShutDown this call returns without doing anything, and any failure
                        // is rewrapped as a BusinessRuleException.
                        ThreadJobService.RemoveFromQueue(job.Id);
                    }
                    catch (Exception ex)
                    {
                        throw new BusinessRuleException("Could not clear thread job", ex);
                    }
                }
                ));

            }

            return actions.ToArray();
        }
    }

    public class ThreadJobPlatformEntityFetcher : IPlatformEntityFetcher, TorveNor.ServiceLayer.IInitializable
    {
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // Each lookup builds a fresh AllJobs snapshot and scans it in order. A job that has
            // already left every queue therefore resolves to NullPlatformEntity.
            JobsInQueue job = ThreadJobService.AllJobs.FirstOrDefault(j => j.JobId == id);
            if (job != null)
            {
                return job;
            }
            else
            {
                return new NullPlatformEntity();
            }
        }

        public void Initialize()
        {
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(JobsInQueue), this);
        }
    }
}
