using System;

namespace TorveNor.Design.Flow.Mapping;

/// <summary>
/// Needs to be implemented by any data property implementation
/// </summary>
public interface IDataProviderObject
{
	/// <summary>
	/// SetTag and SetPath set the object's place in the data before GetSubItems or the value
	/// members are called.
	/// </summary>
	void SetTag(string tag);
	void SetPath(string name);
	DataDescription[] GetSubItems();

	object GetValue(String name);
	void SetValue(String name, object value);
}
