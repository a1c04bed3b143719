/*
 * Internal abstraction over a writable directory: get or create subdirectories by path, write
 * files as bytes or text, rename, delete.
 */
using System;
namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    interface IPublishedDirectory
    {
        IPublishedDirectory CreateSubDirectory(String path);
        IPublishedDirectory GetSubDirectory(String path);
        void Delete(Boolean recursive);
        void WriteFile(String fileName, Byte[] content);
        void WriteFile(String fileName, String content);
        void Rename(String name);
    }
}
