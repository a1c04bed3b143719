/*
 * Settable id, type and name of an entity, all held as strings.
 */
using System;

namespace TorveNor.ServiceLayer
{
	public interface IPlatformEntityInfo
	{
		string Id { get; set; }
		string Type { get; set; }
		string Name { get; set; }
	}
}
