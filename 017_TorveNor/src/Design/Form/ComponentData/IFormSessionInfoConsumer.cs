/*
 * Lets a component hold the identifier of its form session info.
 */
using TorveNor.Design.Properties;
namespace TorveNor.Design.Form.ComponentData
{
	public interface IFormSessionInfoConsumer
	{
		string FormSessionInfoID{get;set;}
	}
}
