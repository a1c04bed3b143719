// Stand-in for NVelocity (not served): the context a template is merged with.
namespace NVelocity.Context
{
	public interface IContext
	{
		object Put(string key, object value);

		object Get(string key);

		bool ContainsKey(object key);

		object[] Keys { get; }

		object Remove(object key);

		int Count { get; }
	}
}
