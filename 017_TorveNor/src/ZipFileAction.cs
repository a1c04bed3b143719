/*
 * Per-file callback that takes a FileInfoData and returns a bool.
 */
using TorveNor.Data.DataTypes;

namespace TorveNor
{
	public delegate bool ZipFileAction( FileInfoData fileInfo );
}
