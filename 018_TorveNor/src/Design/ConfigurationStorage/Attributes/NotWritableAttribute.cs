/*
 * Marks a class or interface so WritableHelper.IsWritable reports it as not writable.
 */
using System;

namespace TorveNor.Design.ConfigurationStorage.Attributes
{
    /// <summary>
    /// IsWritable reads this with inherit true, so subclasses of a marked class are also not
    /// writable, even if they implement IWritable.
    /// </summary>
    [AttributeUsage(
        AttributeTargets.Class 
        | AttributeTargets.Interface, 
        AllowMultiple = false, 
        Inherited = true)]
    public sealed class NotWritableAttribute : Attribute
    {
        public NotWritableAttribute()
        {
        }
    }
}
