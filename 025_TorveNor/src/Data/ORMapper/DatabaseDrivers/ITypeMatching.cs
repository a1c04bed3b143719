/*
 * Pairs a database type name with its .NET type; also declares a connection-string change
 * callback.
 */
using System;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public interface ITypeMatching
	{
		string DataBaseType
		{
			get;
		}

		Type ObjectType
		{
			get;
		}
	}

    public delegate void StringConnectionChangedEventHandler(string oldConnectionString, string newConnectionString);
}
