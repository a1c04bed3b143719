/*
 * A plain interface, not a WCF contract, whose single method returns a path as a string array.
 */
using System;

namespace TorveNor.Design.Flow.Service.Edit
{
    public interface IEntityPathProvider
    {
        public String[] GetEntityPath();
    }
}
