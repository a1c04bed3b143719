/*
 * A repeating background job that clears stale instruction links. Initialize queues it one minute
 * ahead, and Run cleans InstructionStorage and then always requeues itself, even when cleaning
 * throws.
 */
using TorveNor.ServiceLayer;
using System;

namespace TorveNor.Design.Flow
{
    internal class InstructionStackCleaner : IInitializable, IThreadJob
    {
        public void Initialize()
        {
            ThreadJobService.AddToQueue(DateTime.Now.AddMinutes(1), this);
        }

        public string Id
        {
            get
            {
                return "Instruction Stack Cleaner";
            }
        }

        public void Run()
        {
            try
            {
                InstructionStorage.CleanLinks();
            }
            finally
            {
                Initialize();
            }
        }
    }
}
