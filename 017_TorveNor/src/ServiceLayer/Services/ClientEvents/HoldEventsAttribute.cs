/*
 * Aspect for classes that holds client events on the current thread during the outermost
 * intercepted call and releases them when that call finishes.
 */
using TorveNor.AOP;
using System;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public class HoldEventsAttribute : AspectMethodAttribute
    {
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            // The depth-0 check keeps nested intercepted calls from holding again or releasing
            // early.
            if (beforeInvokeData.CallStackDepth == 0)
            {
                ClientEventsService.HoldEventsOnThread();
            }
            return null;
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            if (afterInvokeData.CallStackDepth == 0)
            {
                ClientEventsService.ReleaseEventsOnThread();
            }
        }
    }
}
