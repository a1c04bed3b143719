/*
 * Contract for getting and setting named members on objects of TargetType; two optional flags,
 * both true by default, are named for throwing on a miss and for falling back to reflection.
 */
using System;

namespace TorveNor.Utilities.Data
{
    public interface IDataClassAccessorBase
    {
        bool SetGenericValue(string name, object target, object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);
        bool GetGenericValue(string name, object target, out object value, bool throwExceptionOnNotFound = true, bool useReflectionAsBackup = true);

        Type TargetType { get; }
    }
}
