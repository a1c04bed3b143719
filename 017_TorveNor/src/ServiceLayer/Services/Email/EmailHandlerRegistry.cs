/*
 * Keeps one process-wide list of e-mail handlers that is filled with a comment handler and a
 * form-assignment handler when the class is first touched. Callers read the list through Handlers
 * and may add or remove handlers at run time. Both the add and the remove check membership first,
 * so a handler that is already present is never added twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace TorveNor.ServiceLayer.Services.Email
{
    public static class EmailHandlerRegistry
    {
        #region Private Members

        private static Log log = new Log(typeof(EmailHandlerRegistry));

        private static List<IEmailHandler> handlers;

        #endregion

        #region Class Constructor

        /// <summary>
        /// Runs once, before the first access to any member, so Handlers already holds these two
        /// handlers when anyone reads it.
        /// </summary>
        static EmailHandlerRegistry()
        {
            RegisterHandler(new PutOnCommentEmailHandler());
            RegisterHandler(new FormAssignmentEmailHandler());
        }

        #endregion

        /// <summary>
        /// Creates the backing list on first read, so the register methods can be called even
        /// before the field has been assigned.
        /// </summary>
        public static List<IEmailHandler> Handlers { get => handlers ?? (handlers = new List<IEmailHandler>()); }
        public static void RegisterHandler(IEmailHandler handler)
        {
            if (!Handlers.Contains(handler))
            {
                Handlers.Add(handler);
            }
        }

        public static void UnRegisterHandler(IEmailHandler handler)
        {
            if (Handlers.Contains(handler))
            {
                Handlers.Remove(handler);
            }
        }
    }
}
