/*
 * Records, separately for each thread, the first and the latest before-invoke and after-invoke
 * data passed to it. Because every field is ThreadStatic, values added on one thread are invisible
 * on others, and Clear resets only the calling thread's four fields.
 */
using System;
using TorveNor.AOP;

namespace TorveNor.Utilities.AOP
{
    public class AOPGlobal
    {
        /// <summary>
        /// Each thread starts with all four fields null.
        /// </summary>
        [ThreadStatic]
        private static AspectMethodAttribute.BeforeInvokeData firstBeforeInvoke;
        [ThreadStatic]
        private static AspectMethodAttribute.BeforeInvokeData lastBeforeInvoke;
        [ThreadStatic]
        private static AspectMethodAttribute.AfterInvokeData firstAfterInvoke;
        [ThreadStatic]
        private static AspectMethodAttribute.AfterInvokeData lastAfterInvoke;

        /// <summary>
        /// The first call after thread start or after Clear sets both first and last; later calls
        /// only move last, so first keeps the earliest entry until Clear.
        /// </summary>
        public static void AddBeforeInvoke(AspectMethodAttribute.BeforeInvokeData before)
        {
            if (firstBeforeInvoke == null)
                firstBeforeInvoke = before;
            lastBeforeInvoke = before;
        }
        /// <summary>
        /// Same first and last rule as AddBeforeInvoke, for after-invoke data.
        /// </summary>
        public static void AddAfterInvoke(AspectMethodAttribute.AfterInvokeData after)
        {
            if (firstAfterInvoke == null)
                firstAfterInvoke = after;
            lastAfterInvoke = after;
        }
        public static AspectMethodAttribute.BeforeInvokeData FirstBeforeInvoke
        {
            get
            {
                return firstBeforeInvoke;
            }
        }
        public static AspectMethodAttribute.BeforeInvokeData LastBeforeInvoke
        {
            get
            {
                return lastBeforeInvoke;
            }
        }
        public static AspectMethodAttribute.AfterInvokeData FirstAfterInvoke
        {
            get
            {
                return firstAfterInvoke;
            }
        }
        public static AspectMethodAttribute.AfterInvokeData LastAfterInvoke
        {
            get
            {
                return lastAfterInvoke;
            }
        }
        /// <summary>
        /// Returns the same value as LastAfterInvoke.
        /// </summary>
        public static AspectMethodAttribute.AfterInvokeData LastMemberInfo
        {
            get
            {
                return lastAfterInvoke;
            }
        }


        public static void Clear()
        {
            firstAfterInvoke = null;
            firstBeforeInvoke = null;
            lastAfterInvoke = null;
            lastBeforeInvoke = null;
        }

    }
}
