// Stand-in for Rebex (not served): a message or content id.
namespace Rebex.Mime.Headers
{
	public class MessageId
	{
		public MessageId(string id)
		{
			Id = id;
		}

		public string Id { get; private set; }

		public static explicit operator MessageId(string id)
		{
			return id == null ? null : new MessageId(id);
		}

		public override string ToString()
		{
			return Id;
		}
	}
}
