/*
 * Contract for a secondary index over a data store: object keys map to string values, and lookups
 * by equality or by range return string arrays.
 */
namespace CyroTec.Data.DataStore
{
	public interface IDataStoreIndexDefinition
	{
		public string Name { get; }
		public int Size { get; }

		public void AddToIndex( object indexKey, string value );

		public void RemoveFromIndex( string key );

		public string[] Search( object indexValue, int maxNumber = -1 );
		public string[] SearchBetween( object bottomValue, object topValue, int maxNumber = -1 );
		public string[] SearchGreaterThan( object indexValue, int maxNumber = -1 );
		public string[] SearchLessThan( object indexValue, int maxNumber = -1 );

		/// <summary>
		/// FromByteArray and ToByteArray convert index values to and from bytes.
		/// </summary>
		public object FromByteArray( byte[] bytes );
		public byte[] ToByteArray( object value );

		void SetValidityChecker( IIndexDictionaryItemValidity checker );
	}
}
