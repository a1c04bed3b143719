/*
 * Defines folder state kinds, a date-based parent lookup contract, and the two directions of a
 * non-sequential state move.
 */
using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models
{
    public enum FolderStateType
    {
        Completed,
        Current,
        Pending
    }

    interface IFolderStateDateComparer
    { 
        FolderStateModel GetParent( DateTime dateTime );
    }

    public enum NonSequentialStateDirection
    {
        To,
        From
    }
}
