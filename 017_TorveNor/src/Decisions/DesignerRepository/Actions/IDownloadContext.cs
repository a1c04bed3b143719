/*
 * Internal interface with one method that returns a download file path.
 */
namespace Decisions.DesignerRepository.Actions
{
    interface IDownloadContext
	{
		string GetDownloadFilePath();
	}
}
