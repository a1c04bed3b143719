/*
 * Contract for turning file data into a processed byte array.
 */
using TorveNor.Design.ConfigurationStorage;
using System.Xml.Serialization;

namespace TorveNor.Data.DataTypes
{
    public interface IFileDataProcessTag
    {
        byte[] Process(FileData data); 
    }
}
