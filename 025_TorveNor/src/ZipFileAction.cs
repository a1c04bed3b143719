/*
 * Callback given one file's info that returns a bool for that file.
 */
using TorveNor.Data.DataTypes;

namespace TorveNor
{
    public delegate bool ZipFileAction(FileInfoData fileInfo);
}
