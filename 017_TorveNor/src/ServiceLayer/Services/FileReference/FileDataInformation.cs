using System;
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.FileReference
{
    public class FileDataInformation
    {
    }
}
