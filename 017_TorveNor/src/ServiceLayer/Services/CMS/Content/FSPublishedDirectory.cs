/*
 * Implements the published-directory abstraction over a real file-system folder. Every path or
 * name passed in is resolved through ResolveInside before a directory is created, opened, written
 * or moved. ResolveInside rejects anything that would land outside the folder in question.
 */
using System;
using System.IO;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
  internal class FSPublishedDirectory : IPublishedDirectory
  {
    private DirectoryInfo directory;

    /// <summary>
    /// Only an existing directory is accepted, so every instance wraps a folder that existed when
    /// it was made.
    /// </summary>
    public FSPublishedDirectory(DirectoryInfo directory)
    {
      if (directory == null)
        throw new ArgumentNullException("directory");
      if (!directory.Exists)
        throw new Exception(string.Format("directory '{0}' does not exist", (object) directory.FullName));
      this.directory = directory;
    }

    public IPublishedDirectory CreateSubDirectory(string path)
    {
      if (string.IsNullOrEmpty(path))
        throw new ArgumentException("path cannot be null nor empty", "path");
      // Leading slashes are trimmed so Path.Combine does not treat the value as rooted, and
      // forward slashes become backslashes.
      string relativePath = path.TrimStart(new char[2]
      {
        '/',
        '\\'
      }).Replace('/', '\\');
      FSPublishedDirectory.ResolveInside(this.directory.FullName, relativePath, "path");
      return (IPublishedDirectory) new FSPublishedDirectory(this.directory.CreateSubdirectory("./" + relativePath));
    }

    /// <summary>
    /// Returns null rather than creating when the resolved folder does not exist.
    /// </summary>
    public IPublishedDirectory GetSubDirectory(string path)
    {
      if (string.IsNullOrEmpty(path))
        throw new ArgumentException("path cannot be null nor empty", "path");
      DirectoryInfo directoryInfo = new DirectoryInfo(FSPublishedDirectory.ResolveInside(this.directory.FullName, path.TrimStart(new char[2]
      {
        '/',
        '\\'
      }), "path"));
      if (!directoryInfo.Exists)
        return (IPublishedDirectory) null;
      return (IPublishedDirectory) new FSPublishedDirectory(directoryInfo);
    }

    /// <summary>
    /// Overwrites any existing file of that name.
    /// </summary>
    public void WriteFile(string fileName, byte[] content)
    {
      if (string.IsNullOrEmpty(fileName))
        throw new ArgumentException("fileName cannot be null nor empty", "fileName");
      File.WriteAllBytes(FSPublishedDirectory.ResolveInside(this.directory.FullName, fileName, "fileName"), content);
    }

    public void WriteFile(string fileName, string content)
    {
      if (string.IsNullOrEmpty(fileName))
        throw new ArgumentException("fileName cannot be null nor empty", "fileName");
      File.WriteAllText(FSPublishedDirectory.ResolveInside(this.directory.FullName, fileName, "fileName"), content);
    }

    public void Delete(bool recursive)
    {
      this.directory.Delete(recursive);
    }

    /// <summary>
    /// The new name is resolved against the parent, so the moved folder must stay inside the parent
    /// folder.
    /// </summary>
    public void Rename(string name)
    {
      if (this.directory.Parent == null)
        throw new Exception(string.Format("directory '{0}' has null parent", (object) this.directory));
      this.directory.MoveTo(FSPublishedDirectory.ResolveInside(this.directory.Parent.FullName, name, "name"));
    }

    /// <summary>
    /// Returns the absolute path or throws. With base C:\site, "a\b" gives C:\site\a\b and passes,
    /// while "..\other" gives C:\other and fails. A sibling like C:\site2 also fails because the
    /// prefix check includes the trailing separator. The base itself is allowed, and comparison
    /// ignores case.
    /// </summary>
    private static string ResolveInside(string baseDirectory, string relativePath, string paramName)
    {
      string basePath = Path.GetFullPath(baseDirectory).TrimEnd(new char[2]
      {
        Path.DirectorySeparatorChar,
        Path.AltDirectorySeparatorChar
      });
      string fullPath = Path.GetFullPath(Path.Combine(basePath + Path.DirectorySeparatorChar.ToString(), relativePath));
      string trimmedFullPath = fullPath.TrimEnd(new char[2]
      {
        Path.DirectorySeparatorChar,
        Path.AltDirectorySeparatorChar
      });
      if (!string.Equals(trimmedFullPath, basePath, StringComparison.OrdinalIgnoreCase) && !fullPath.StartsWith(basePath + Path.DirectorySeparatorChar.ToString(), StringComparison.OrdinalIgnoreCase))
        throw new ArgumentException(string.Format("'{0}' is outside of directory '{1}'", (object) relativePath, (object) basePath), paramName);
      return fullPath;
    }
  }
}
