/*
 * Gives each wrapper a new GUID string as its read-only Id when it is built, and stores the thread
 * option that subclasses use to decide how to run their delegate.
 */
using System;

namespace TorveNor.Utilities.Messaging
{
    /// <summary>
    /// Represents an object that implements core <see cref="IWrapper"/>  interface.
    /// </summary>
    internal abstract class WrapperBase : IWrapper
    {
        #region Initializations

        private string id;
        
        public WrapperBase(MessageThreadOption threadOption)
        {
            id = Guid.NewGuid().ToString();
            ThreadOption = threadOption;
        }

        #endregion

        #region Properties
        public string Id { get { return id; } }
        public MessageThreadOption ThreadOption { get; set; }
        #endregion
    }
}
