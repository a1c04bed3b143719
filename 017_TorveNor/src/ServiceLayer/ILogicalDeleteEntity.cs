/*
 * ORM entity that records a deletion by flag, user and time, with a hook called on undelete.
 */
using System;
namespace TorveNor.ServiceLayer
{
	public interface ILogicalDeleteEntity : Data.ORMapper.IORMEntity
	{
		bool Deleted { get; set; }
		string DeletedBy { get; set; }
		DateTime DeletedOn { get; set; }

		void AfterUndelete();
	}
}
