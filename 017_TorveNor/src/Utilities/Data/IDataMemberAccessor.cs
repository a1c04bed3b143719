using System;

namespace TorveNor.Utilities.Data
{
    /// <summary>
    /// This interface is used to create designer-accessible members on defined and build-in datatypes.
    /// </summary>
    public interface IDataMemberAccessor
    {
        /// <summary>
        /// The name of the member variable.
        /// </summary>
        string Name { get; set; }
        /// <summary>
        /// The Outermost type on the object being accessed. For Point[].x the DataType would actually be Int32.class. For a generic, this would return Object.class
        /// </summary>
        Type DataType { get; }
        /// <summary>
        /// The declaring type could be D, E, or F.
        /// </summary>
        Type DeclaringType { get; }
        /// <summary>
        /// Gets the value for the member variable from the specified 
        /// </summary>
        /// <param name="target">The object that this member variable should be accessed on.</param>
        /// <returns></returns>
        object GetValue(object target);
        /// <summary>
        /// This property controls if the variable is accessible on the designers or not.
        /// </summary>
        bool HideInDesigners { get; set; }
        /// <summary>
        /// Since DM doesn't maintain lists, it's up to the DataMemberAccessor to know how to add items to a target.
        /// </summary>
        bool CanWrite { get; }
        /// <summary>
        /// Sets the value for the member variable. In the case of add, the value can be an array also, 
        /// since in the case of Object.Values.Values, add may need to create a new object before performing an add.
        /// </summary>
        /// <param name="target">The object that this member variable should be access on.</param>
        /// <param name="value">The member value to set the declaring type to.</param>
        /// <returns></returns>
        object SetValue(object target, object value);
        /// <summary>
        /// This value gets whether the IDataMemberAccessor is an extensions or not. Unlike all other member accessors, this one is auotmatically made by DM.
        /// </summary>
        bool IsExtension { get; }
    }
}
