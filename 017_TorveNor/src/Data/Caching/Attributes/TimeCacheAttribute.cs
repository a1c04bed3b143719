/*
 * Caches results in the "Default.DefaultTimeCache" configuration, with an optional interval given
 * through the constructors. When an interval is set, each BeforeInvoke first resolves the cache
 * with the same method name, parameters and return type that the base lookup uses. If that cache
 * is a TimeCacheImpl, it writes the interval onto it before the normal lookup runs.
 */
using System;
using System.Reflection;
using TorveNor.AOP;
using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;


namespace TorveNor.Data.Caching.Attributes
{
    [Serializable]
    public class TimeCacheAttribute : SpecifiedCacheAttribute
    {
        /// <summary>
        /// Stays null for the constructors that take only ignored parameters, and then the interval
        /// configured for the cache is left unchanged.
        /// </summary>
        private TimeSpan? setInterval = null;

        public TimeCacheAttribute()
            : base("Default.DefaultTimeCache")
        {
        }

        public TimeCacheAttribute(params string[] ignoredParameters)
            : base("Default.DefaultTimeCache", ignoredParameters)
        {
        }

        public TimeCacheAttribute(long ticks, params string[] ignoredParameters)
            : this(ignoredParameters)
        {
            setInterval = new TimeSpan(ticks);
        }

        public TimeCacheAttribute(int hours, int minutes, int seconds, params string[] ignoredParameters)
            : this(ignoredParameters)
        {
            // For example TimeCacheAttribute(0, 5, 0) sets a five-minute interval, with any
            // further strings taken as ignored parameter names.
            setInterval = new TimeSpan(hours, minutes, seconds);
        }

        public TimeCacheAttribute(int days, int hours, int minutes, int seconds, params string[] ignoredParameters)
            : this(ignoredParameters)
        {
            setInterval = new TimeSpan(days, hours, minutes, seconds);
        }

        public TimeCacheAttribute(int days, int hours, int minutes, int seconds, int milliseconds, params string[] ignoredParameters)
            : this(ignoredParameters)
        {
            setInterval = new TimeSpan(days, hours, minutes, seconds, milliseconds);
        }

        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            if (setInterval != null)
            {
                Type returnType;

                if (beforeInvokeData.MethodType == MethodType.Method)
                {
                    returnType = (beforeInvokeData.MethodInfo as MethodInfo).ReturnType;
                }
                else // MethodType.PropertyGet
                {
                    returnType = (beforeInvokeData.MethodInfo as PropertyInfo).PropertyType;
                }

                ICache<object> cache = GetCache(beforeInvokeData.MethodName, beforeInvokeData.Parms, returnType);

                // A cache of any other kind is used without an interval change; the base lookup
                // still runs either way.
                if (cache is TimeCacheImpl<object>)
                {
                    (cache as TimeCacheImpl<object>).Interval = setInterval.Value;
                }
            }

            return base.BeforeInvoke(beforeInvokeData);
        }
    }
}
