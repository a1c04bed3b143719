/*
 * Keeps one process-wide array of custom session handlers, sorted by Order. AddSessionHandler
 * rebuilds the array with the new handler and sorts it again. GetCustomSessionHandlers returns the
 * current array, never null, so callers such as SessionUserContext can walk it in order.
 */
#region using
using System;
using System.Collections.Generic;
using System.Linq;
#endregion

namespace TorveNor.ServiceLayer.Utilities
{
    public static class CustomSessionRegistration
    {
        static ICustomSessionHandler[] handlerArray = new ICustomSessionHandler[] { };

        public static void AddSessionHandler(ICustomSessionHandler handler)
        {
            List<ICustomSessionHandler> resultList = (handlerArray ?? new ICustomSessionHandler[] { }).ToList();
            resultList.Add(handler);

            // The sort is ascending by Order, so lower values are tried first; List.Sort is not
            // stable, so handlers with equal Order have no fixed relative position.
            resultList.Sort((sessionHandler, customSessionHandler) => sessionHandler.Order.CompareTo(customSessionHandler.Order));
            // A new array is swapped in, so a caller already looping over an earlier returned
            // array does not see the handler added here.
            handlerArray = resultList.ToArray();
        }

        public static ICustomSessionHandler[] GetCustomSessionHandlers()
        {
            return handlerArray ?? new ICustomSessionHandler[] { };
        }
    }
}
