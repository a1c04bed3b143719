using TorveNor.ServiceLayer.Actions.Common;
using System;

namespace TorveNor
{
    /// <summary>
    /// A thread job that runs the delegate it was made with. Without a given id each job gets a
    /// new one, so queues never take two such jobs for the same.
    /// </summary>
    public class DefaultThreadJob : IThreadJob
    {
        private readonly SimpleDelegate work;

        public DefaultThreadJob(SimpleDelegate work) : this(Guid.NewGuid().ToString(), work)
        {
        }

        public DefaultThreadJob(string id, SimpleDelegate work)
        {
            Id = id;
            this.work = work;
        }

        public string Id { get; set; }

        public void Run()
        {
            if (work != null)
            {
                work();
            }
        }
    }
}
