/*
 * A logically deletable ORM entity that also records whether it is archived, who archived it, and
 * when.
 */
using TorveNor.Data.ORMapper;
using System;

namespace TorveNor.ServiceLayer
{
    public interface IArchivedEntity: ILogicalDeleteEntity, IORMEntity
    {
        bool Archived { get; set; }
        string ArchivedBy { get; set; }
        DateTime ArchivedDate { get; set; }
    }
}
