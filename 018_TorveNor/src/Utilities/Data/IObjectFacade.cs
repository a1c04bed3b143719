/*
 * Contract returning ObjectPropertyInfo entries, controlled by a respectCutOff flag.
 */
namespace TorveNor.Utilities.Data
{
	public interface IObjectFacade
	{

		ObjectPropertyInfo[] GetProperties(bool respectCutOff);

	}
}
