/*
 * Gives each wrapper a fresh GUID string as its Id, fixed at construction, together with the
 * ThreadOption that decides where the wrapped delegate runs.
 */
using System;
using TorveNor.SL;

namespace TorveNor.Utilities.Messaging
{
    abstract class WrapperBase : IWrapper
    {
        #region Private methods
        private string id;

        public WrapperBase(MessageThreadOption threadOption)
        {
            id = Guid.NewGuid().ToString();
            ThreadOption = threadOption;
        }

        #endregion

        #region Public methods

        public string Id
        {
            get
            {
                return id;
            }
        }

        public MessageThreadOption ThreadOption { get; set; }

        #endregion
    }
}
