/*
 * Decides, once per method, whether it should be profiled: a method marked with
 * DoNotProfileAttribute, directly or through inheritance, yields false, any other yields true, and
 * the answer is cached in a shared thread-safe dictionary.
 */
using System;
using System.Collections.Concurrent;
using System.Reflection;

namespace TorveNor.Utilities.Profiler

{
    [AttributeUsage(AttributeTargets.Method)]
    public class DoNotProfileAttribute : Attribute
    {
        private static ConcurrentDictionary<string, bool> methodsToProfile = new ConcurrentDictionary<string, bool>();

        public static bool ProfileMethod(MemberInfo memberInfo)
        {
            // The key is type name plus member name, so overloads share one cached answer.
            string fullName = memberInfo.DeclaringType.FullName + "|" + memberInfo.Name;
            bool result;
            if (methodsToProfile.TryGetValue(fullName, out result))
                return result;
            var attribs = memberInfo.GetCustomAttributes(typeof(DoNotProfileAttribute), true);
            if (attribs != null && attribs.Length > 0)
            {
                methodsToProfile[fullName] = false;
                return false;
            }
            else
            {
                methodsToProfile[fullName] = true;
                return true;
            }
        }
    }
}
