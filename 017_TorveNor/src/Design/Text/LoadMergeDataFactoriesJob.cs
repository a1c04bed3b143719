/*
 * Wraps a full reload of the composite merge data factories as a queued thread job, with a fresh
 * GUID id per instance.
 */
using TorveNor.ServiceLayer;
using System;
namespace TorveNor.Design.Text
{
    public class LoadMergeDataFactoriesJob : IThreadJob
    {
        private string id = Guid.NewGuid().ToString();
        public string Id
        {
            get { return id; }
        }

        public void Run()
        {
            CompositeMergeDataFactory.LoadMergeDataFactories();
        }
    }
}
