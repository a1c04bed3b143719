/*
 * WCF contract exposing a data store remotely: raw item bytes, all keys, and changes since a date.
 */
using System;
using System.ServiceModel;

namespace CyroTec.Data.DataStore
{
	[ServiceContract]
	public interface IDataStoreSharingService
	{
		[OperationContract]
		byte[] GetItem( string key );
		[OperationContract]
		DataStoreChange[] GetChangesSince( DateTime sinceDate );
		[OperationContract]
		long GetHighestSequenceNumber( );
		[OperationContract]
		string[] GetAllKeys();
	}
}
