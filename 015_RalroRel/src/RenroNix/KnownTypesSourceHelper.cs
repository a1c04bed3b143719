/*
 * Tracks whether a source file has changed since it was last recorded in the KnownTypeSource
 * table. The NeedsUpdate overloads narrow an assembly to its path, a path to a FileInfo, and a
 * FileInfo to its last write time and length, and then compare these with the stored row. The
 * UpdateSource overloads follow the same chain and write the current values back.
 */
using System;
using System.IO;
using System.Reflection;
using TorveNor;
using TorveNor.Data.ORMapper;

namespace RenroNix;

internal class KnownTypesSourceHelper
{
  public const string DECISONSFRAMEWORK_SOURCE_NAME = "TorveNor.dll";
  public const string RUNTIME_COMPILED_ASSEMBLY_SOURCE_NAME = "RuntimeCompiledAssembly.dll";
  private static Log log = new Log(typeof (KnownTypesSourceHelper));

  public static bool NeedsUpdate(string sourceName, Assembly assembly)
  {
    if (sourceName == null)
      throw new ArgumentNullException(nameof (sourceName));
    return KnownTypesSourceHelper.NeedsUpdate(sourceName, assembly.Location);
  }

  public static bool NeedsUpdate(string sourceName, string filePath)
  {
    return KnownTypesSourceHelper.NeedsUpdate(sourceName, new FileInfo(filePath));
  }

  public static bool NeedsUpdate(string sourceName, FileInfo fileInfo)
  {
    if (sourceName == null)
      throw new ArgumentNullException(nameof (sourceName));
    return fileInfo != null ? KnownTypesSourceHelper.NeedsUpdate(sourceName, fileInfo.LastWriteTime, fileInfo.Length) : throw new ArgumentNullException(nameof (fileInfo));
  }

  public static bool NeedsUpdate(string sourceName, DateTime modifiedDate, long fileSize)
  {
    if (sourceName == null)
      throw new ArgumentNullException(nameof (sourceName));
    // Looks up the stored row by its primary key, the source name; null means the source was never
    // recorded.
    KnownTypeSource knownTypeSource = new ORM<KnownTypeSource>().Fetch(sourceName, false, false);
    if (knownTypeSource != null)
    {
      KnownTypesSourceHelper.log.Debug("filesize (db){0} : (file){1}, modified date (db){2} : (file){3}", (object) knownTypeSource.FileSize, (object) fileSize, (object) knownTypeSource.ModifiedDate, (object) modifiedDate);
    }
    else
    {
      KnownTypesSourceHelper.log.Debug("source '{0}' was not found", (object) sourceName);
    }
    // True when no row exists, the size differs, or the file is at least one second newer than the
    // stored time. For example, with equal sizes, a stored time of 10:00:00.4 and a file time of
    // 10:00:01.2 give 10:00:01.4 <= 10:00:01.2, which is false. A file time of 10:00:01.4 or later
    // gives true.
    return knownTypeSource == null || knownTypeSource.FileSize != fileSize || knownTypeSource.ModifiedDate + TimeSpan.FromSeconds(1.0) <= modifiedDate;
  }

  public static void UpdateSource(string sourceName, Assembly assembly)
  {
    if (sourceName == null)
      throw new ArgumentNullException(nameof (sourceName));
    if (assembly == null)
      throw new ArgumentNullException(nameof (assembly));
    KnownTypesSourceHelper.UpdateSource(sourceName, assembly.Location);
  }

  public static void UpdateSource(string sourceName, string filePath)
  {
    if (sourceName == null)
      throw new ArgumentNullException(nameof (sourceName));
    KnownTypesSourceHelper.UpdateSource(sourceName, new FileInfo(filePath));
  }

  public static void UpdateSource(string sourceName, FileInfo fileInfo)
  {
    if (fileInfo == null)
      throw new ArgumentNullException(nameof (fileInfo));
    // The argument order here is size then time, the reverse of the NeedsUpdate overload.
    KnownTypesSourceHelper.UpdateSource(sourceName, fileInfo.Length, fileInfo.LastWriteTime);
  }

  public static void UpdateSource(string sourceName, long fileSize, DateTime lastModified)
  {
    KnownTypeSource entity = new KnownTypeSource()
    {
      SourceName = sourceName,
      FileSize = fileSize,
      ModifiedDate = lastModified
    };
    new ORM<KnownTypeSource>().Store(entity);
  }
}
