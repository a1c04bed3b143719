/*
 * Stores a new SystemBootRecord when initialized, and its BeforeSave fills in the restart details.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer
{
	public class WriteBootRecord : IInitializable
	{
		
		public void Initialize()
		{	
			SystemBootRecord record = new SystemBootRecord();
			DynamicORM orm = new DynamicORM();
			orm.Store( record );
		}
	}
}
