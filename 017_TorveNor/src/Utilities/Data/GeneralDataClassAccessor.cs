/*
 * Reads and writes data members of T by name. Once the factory's background job has set Target to
 * a compiled accessor, every call forwards to it. Otherwise the call falls back to reflection
 * through the data member accessors of the object's runtime type. The typed SetValue and GetValue
 * pass straight through to the generic methods.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public class GeneralDataClassAccessor<T> : IDataClassAccessor<T>, IDataClassAccessorBase, IGeneralDataAccessor
    {
        public Type TargetType => typeof(T);

        public bool SetGenericValue(string name, object target, object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true)
        {
            if (Target != null)
                return Target.SetGenericValue(name, target, value, throwExceptionOnNotFound, useReflectionAsBackup);

            // With no Target and reflection not allowed, the call reports failure without
            // throwing, even if the member exists.
            if (!useReflectionAsBackup)
                return false;

            // Uses the object's runtime type rather than T, so members declared on a derived type
            // are found as well.
            var member = DataUtilities.GetDataMemberAccessor(target.GetType(), name);
            if (member == null)
            {
                if(throwExceptionOnNotFound)
                    throw new LoggedException("could not find " + name);
                return false;
            }
            member.SetValue(target, value);
            return true;
        }

        public bool GetGenericValue(string name, object target, out object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true)
        {
            if (Target != null)
                return Target.GetGenericValue(name, target, out value, throwExceptionOnNotFound, useReflectionAsBackup);

            // value is set to null before any early return, so the out parameter holds null on
            // every failure path.
            value = null;
            if (!useReflectionAsBackup)
                return false;

            var member = DataUtilities.GetDataMemberAccessor(target.GetType(), name);
            if (member == null)
            {
                if (throwExceptionOnNotFound)
                    throw new LoggedException("could not find " + name);

                return false;
            }
            value = member.GetValue(target);
            return true;
        }

        public bool SetValue(string name, T target, object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true)
        {
            return SetGenericValue(name, target, value, throwExceptionOnNotFound, useReflectionAsBackup);
        }
        public bool GetValue(string name, T target, out object output, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true)
        {
            return GetGenericValue(name, target, out output, throwExceptionOnNotFound, useReflectionAsBackup);
        }

        /// <summary>
        /// Null until the factory assigns a compiled accessor. After that, every call bypasses
        /// reflection.
        /// </summary>
        public IDataClassAccessorBase Target { get; set; }
    }
}
