/*
 * Makes a value unique by wrapping its text, e.g. "abc" becomes "ReplayModified: abc:<new GUID>".
 */
using System;

namespace TorveNor.ServiceLayer.Services.Replay
{
    public class StringReplayObjectHandler : IReplayObjectHandler
    {
        public object MakeUnique(object o)
        {
            return "ReplayModified: " + o.ToString() + ":" + Guid.NewGuid().ToString();
        }
    }
}
