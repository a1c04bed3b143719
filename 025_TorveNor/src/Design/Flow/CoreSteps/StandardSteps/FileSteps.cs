/*
 * Wraps common file and directory operations as flow steps registered under Integration and File.
 * Most methods pass straight through to System.IO; the composite ones build on each other, such as
 * LoadAndMoveFile calling LoadFile then MoveFile, LoadAllFilesWithExtension listing recursively
 * and loading each file, and RenameFile and RenameDirectory moving within the same parent.
 * MoveDirectory has two paths: Directory.Move on the same volume, or a recursive copy and delete
 * across volumes.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Data.DataTypes;
using System.Text;
using TorveNor;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
  [AutoRegisterMethodsOnClass(true, "Integration", "File")]
  [EmbeddedElement]
  [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
  public class FileSteps
  {

    /// <summary>
    /// Normalises every line ending to Environment.NewLine by reading line by line and
    /// re-appending, so non-empty content always ends with a line break. Bytes outside ASCII become
    /// '?', and the passed object is changed and returned.
    /// </summary>
    public FileData FixFileLineBreaks(FileData data)
    {
      // Assumes ASCII encoding of file
      TextReader reader = new StringReader(Encoding.ASCII.GetString(data.Contents));

      // local variables
      StringBuilder contents = new StringBuilder();
      string line = reader.ReadLine();

      while (line != null)
      {
        contents.AppendLine(line);
        line = reader.ReadLine();
      }

      // set content back to data and return
      data.Contents = Encoding.ASCII.GetBytes(contents.ToString());
      return data;
    }

    public bool FileExists(string fileName)
    {
      return File.Exists(fileName);
    }
    public bool DirectoryExists(string directoryName)
    {
      return Directory.Exists(directoryName);
    }
    public string[] ListFilesInDirectory(string directoryName)
    {
      return ListFilesInDirectoryByExtension(directoryName, "*");
    }
    public string[] ListFilesInDirectoryByExtension(string directoryName, string ext)
    {
      // Leading dots are stripped and a pattern is built, e.g. ".csv" gives "*.csv" and "*" gives
      // "*.*"; all subdirectories are searched.
      return Directory.GetFiles(directoryName, "*." + ext.TrimStart('.'), SearchOption.AllDirectories);
    }
    public string[] ListSubDirectories(string directoryName)
    {
      // Returns nested directories at every depth, not only direct children.
      return Directory.GetDirectories(directoryName, "*.*", SearchOption.AllDirectories);
    }


    public FileData LoadFile(string fileName)
    {
      FileData fd = new FileData();
      fd.FileName = fileName;
      fd.Contents = FileUtilities.LoadFile(fileName);
      return fd;
    }

    public FileData LoadAndMoveFile(string fileName, string moveTo)
    {
      // The contents are read fully before the move, so the returned data holds the file's
      // contents although it no longer exists at fileName.
      FileData data = LoadFile(fileName);
      MoveFile(fileName, moveTo);
      return data;
    }
    public FileData LoadAndDeleteFile(string fileName)
    {
      FileData data = LoadFile(fileName);
      DeleteFile(fileName);
      return data;
    }
    public FileData LoadAndRenameFile(string fileName, string newName)
    {
      FileData data = LoadFile(fileName);
      RenameFile(fileName, newName);
      return data;
    }

    public FileData[] LoadAllFiles(string directory)
    {
      return LoadAllFilesWithExtension(directory, "*");
    }

    public FileData[] LoadAllFilesWithExtension(string directory, string extension )
    {
      var files = ListFilesInDirectoryByExtension( directory, extension );
      var result = new FileData[ files.Length ];
      for ( int i = 0; i < files.Length; i++ ) result[i] = LoadFile( files[i] );
      return result;
    }


    public void MoveFile(string fileName, string moveTo)
    {
      // When moveTo is an existing directory the file keeps its name inside it; otherwise moveTo
      // is the full new path, and File.Move throws if a file is already there.
      if (Directory.Exists(moveTo)) moveTo = Path.Combine(moveTo, Path.GetFileName(fileName));              
      File.Move(fileName, moveTo);
    }
    public void DeleteFile(string file)
    {
      // An absent file is ignored rather than reported.
      if (!FileExists(file)) return;
      File.Delete(file);
    }
    public void RenameFile(string fileName, string newName)
    {
      MoveFile(fileName, Path.Combine(Path.GetDirectoryName(fileName), newName));
    }
    /// <summary>
    /// Each file is copied then its source deleted, so a failure partway leaves earlier files moved
    /// and later ones in place; paths are joined with a backslash.
    /// </summary>
    private void CopyFilesToDestinationDirectory( string[] filesToCopy, string destinationDirectory, bool overWriteIfExists )
    {
      foreach ( var file in filesToCopy )
      {
        FileInfo fileToCopy = new FileInfo( file ); 
        if ( File.Exists( destinationDirectory + @"\" + fileToCopy.Name ) && !overWriteIfExists )  
         throw new BusinessRuleException( "File Already Exists!" );
        fileToCopy.CopyTo( destinationDirectory + @"\" + fileToCopy.Name, overWriteIfExists ); 
        fileToCopy.Delete();      
      }
    }
    public void MoveDirectory(string directoryName, string moveTo, bool overwriteIfExists = false)
    {
      if ( !DirectoryExists( directoryName ) ) throw new BusinessRuleException( "Directory Does Not Exist! Please Select An Existing Directory." );
      if ( directoryName == moveTo ) throw new BusinessRuleException( "Source and Destination For The Directory Must Be Different!." );
      // With overwrite off, an existing destination is rejected before anything moves.
      if ( !overwriteIfExists && DirectoryExists( moveTo ) ) throw new BusinessRuleException( "Directory Already Exists! Please Select New Location." );
      // Directory.Move cannot cross volumes, so a move to another root copies the files and
      // subdirectories and then deletes the source directory.
      if ( Directory.GetDirectoryRoot( directoryName ) != Directory.GetDirectoryRoot( moveTo ) )
      {
        DirectoryCreate( moveTo );
        string[] filesToCopy = Directory.GetFiles( directoryName );
        CopyFilesToDestinationDirectory( filesToCopy, moveTo, overwriteIfExists );
        // Subdirectories recurse with the same overwrite flag, each landing under moveTo by its
        // own name.
        foreach ( var subDirectory in Directory.GetDirectories( directoryName ) )
          MoveDirectory( subDirectory, Path.Combine( moveTo, Path.GetFileName( subDirectory ) ), overwriteIfExists );
        // Passing false to DeleteDirectory deletes recursively, removing the now-copied source
        // tree.
        DeleteDirectory( directoryName, false );
      }
      else
      {
        // Directory.Move fails when the target exists, so with overwrite on the existing
        // destination is deleted recursively first.
        if ( overwriteIfExists && DirectoryExists( moveTo ) ) 
          DeleteDirectory( moveTo, false );
        Directory.Move( directoryName, moveTo );
      }
    }
    public void RenameDirectory(string directoryName, string newName)
    {
      MoveDirectory(directoryName, Path.Combine(Path.GetDirectoryName(directoryName), newName), false );
    }
    public void DeleteDirectory(string directoryName, bool errorIfNotEmpty)
    {
      // The flag is inverted: false deletes recursively, while true lets Directory.Delete throw on
      // a non-empty directory.
      Directory.Delete(directoryName, !errorIfNotEmpty);
    }
    

    public void CreateFile(string fileName, byte[] data)
    {
      var fileStream = File.Create(fileName);
      fileStream.Write(data, 0, (int)data.Length);
      fileStream.Close();
    }
    public void CreateTextFile(string fileName, string data)
    {
      // Text is encoded as ASCII, so non-ASCII characters are written as '?'.
      CreateFile(fileName, Encoding.ASCII.GetBytes(data));
    }
    public string ReadTextFile(string fileName)
    {
      return File.ReadAllText(fileName);
    }
    public string[] ReadAllLinesFromTextFile(string fileName)
    {
      return File.ReadLines(fileName).ToArray();
    }
    public void AppendTextToFile(string fileName, string text)
    {
      File.AppendAllText(fileName, text);
    }
    public void AppendLineOfTextToFile(string fileName, string text)
    {
      File.AppendAllText(fileName, text + Environment.NewLine);
    }
    public DateTime GetLastWriteTime(string fileName)
    {
      return File.GetLastWriteTime(fileName);
    }
    public static int CountLinesInFile(string fileName)
    {
      return File.ReadLines(fileName).Count();
    }
    public static int CountLinesInFileData(FileData fileData)
    {
      // The bytes are written to a new temp file so File.ReadLines can count them.
      var fileName = Path.GetTempFileName();
      File.WriteAllBytes(fileName, fileData.Contents);
      return File.ReadLines(fileName).Count();
    }


    public string[] FindFiles(string searchText)
    {
      return FindFilesWithExtension(searchText, ".*");
    }
    public string[] FindFilesWithExtension(string searchText, string extension)
    {
      List<string> result = new List<string>();

      // Builds a name pattern such as report.* or report.txt, searched recursively on every
      // logical drive.
      searchText = string.Format("{0}.{1}", searchText, extension.TrimStart('.'));

      // first, find all logical drives
      string[] drives = Environment.GetLogicalDrives();
      foreach (string drive in drives)
      {
        try
        {
          // Any error on a drive, such as an unready drive or a denied folder, discards all of
          // that drive's results and the search moves on.
          result.AddRange(Directory.GetFiles(drive, searchText, System.IO.SearchOption.AllDirectories));
        }
        catch { }
      }

      return result.ToArray();
    }
    /// <summary>
    /// Rewrites the last byte with its own value so the last-write time changes while content stays
    /// the same; an empty file makes the Position of -1 throw.
    /// </summary>
    public void TouchFile(String fileName)
    {
      var stream = File.Open(fileName, FileMode.Open, FileAccess.ReadWrite);
      stream.Position = stream.Length - 1;
      int lastByte = stream.ReadByte();
      stream.Flush();
      stream.Position = stream.Length - 1;
      stream.WriteByte((byte)lastByte);
      stream.Close();
    }


    /// <summary>
    /// Hidden from auto-registration; DirectoryCreate exposes it as Create Directory.
    /// </summary>
    [ExcludeMethodAsDefault]
    [ExcludeMethodOnAutoRegister]
    public void CreateDirectory( string fileName )
    {
      Directory.CreateDirectory( fileName );
    }

    [AutoRegisterMethod("Create Directory", new string[] { "Integration", "File" }, false)]
    public void DirectoryCreate(string directoryName)
    {
      CreateDirectory( directoryName );
    }
  }
}
