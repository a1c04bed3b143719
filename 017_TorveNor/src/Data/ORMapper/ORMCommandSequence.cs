/*
 * Hands out increasing ulong numbers under a lock, starting at 1. After UInt64.MaxValue the next
 * call returns 0 and counting restarts.
 */
using System;

namespace TorveNor.Data.ORMapper
{
    public class ORMCommandSequence
    {
        private ulong sequence = 0;

        public ulong GetNextSequence()
        {
            lock (seqLock)
            {
                if(sequence == UInt64.MaxValue)
                {
                    sequence = 0;
                }
                else
                {
                    ++sequence;
                }
                return sequence;
            }
        }

        private object seqLock = new object();
    }
}
