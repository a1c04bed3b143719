using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// Attribute used to mark classes that can be used as sub-elements of other classes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class EmbeddedElementAttribute : Attribute
    {
        /// <summary>
        /// Creates a new EmbeddedElementAttribute.
        /// </summary>
        public EmbeddedElementAttribute()
        {
        }
    }

  
}
