/*
 * Creation and last-change dates and users; this interface does not extend IORMEntity.
 */
using System;
namespace TorveNor.ServiceLayer
{
    public interface IORMEntityWithChangeDates
    {
        DateTime CreatedOnDate { get; set; }
        DateTime ModifiedDate { get; set; }
		string CreatedBy { get; set; }
		string ModifiedBy { get; set; }
	}
}
