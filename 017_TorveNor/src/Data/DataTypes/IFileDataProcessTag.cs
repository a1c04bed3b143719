/*
 * Tag that turns a FileData into bytes through Process.
 */
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form;



namespace TorveNor.Data.DataTypes
{
	public interface IFileDataProcessTag {

		byte[] Process(FileData data);

	}

}
