using System;
using System.Collections.Generic;

namespace JaltaTec.UnitTests.Web
{
    /// <summary>
    /// Collects exceptions thrown by executed actions and rethrows them together on Assert
    /// </summary>
    public class ExceptionHolder
    {
        private readonly List<Exception> _list = new List<Exception>();

        /// <summary>
        /// Swallows every exception from the action so later actions still run; nothing is lost,
        /// because Assert rethrows them all.
        /// </summary>
        public void Execute(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                _list.Add(exception);
            }
        }

        /// <summary>
        /// Throws one AggregateException with all collected exceptions in order; with none
        /// collected it returns quietly.
        /// </summary>
        public void Assert()
        {
            if (_list.Count > 0)
            {
                throw new AggregateException(_list);
            }
        }
    }
}
