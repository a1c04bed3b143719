/*
 * Runs an external program on a file taken from a flow step's input. The file's bytes are written
 * to a temporary path, the program is started with that path in its arguments, and its exit code
 * picks the outcome. Subclasses supply the program path, working directory, fallback temp file
 * name, parameter template and two switches through the abstract getters, which Run reads once per
 * run. When loading after completion is on, the same temporary file is read back afterwards, so
 * whatever the program left in it becomes the output file. OutcomeScenarios and Run both branch on
 * that switch, so the declared outcomes match the returned data.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
  [Writable]
  public abstract class AbstractRunFileCommand : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer
  {
    /// <summary>
    /// Key names shared by InputData, OutcomeScenarios and Run; inputs are looked up and results
    /// declared under these strings.
    /// </summary>
    private const string FILE_INPUT = "File";
    private const string SUCCESS_OUTCOME = "Success";
    private const string ERROR_OUTCOME = "ErrorCode";
    private const string OUTPUT_FILE = "OutputFile";
    private const string COMMAND_OUTPUT = "CommandOutput";
    private const string COMMAND_ERROR_OUTPUT = "CommandErrorOutput";
    private const string RETURN_CODE = "ReturnCode";

    protected abstract string GetCommand(StepStartData data);

    protected abstract string GetTempFileName(StepStartData data);

    protected abstract string GetWorkingDirectory(StepStartData data);

    protected abstract string GetCommandParameters(StepStartData data);

    protected abstract bool GetLoadFileAfterCompletion();

    protected abstract bool GetUseShellExecute();

    /// <summary>
    /// Success gains an OutputFile entry only when GetLoadFileAfterCompletion is true, matching
    /// what Run returns in that case.
    /// </summary>
    public OutcomeScenarioData[] OutcomeScenarios
    {
      get
      {
        if (GetLoadFileAfterCompletion())
        {
          return new OutcomeScenarioData[]
          {
            new OutcomeScenarioData(SUCCESS_OUTCOME, new DataDescription[]
            {
              new DataDescription(typeof(FileData), OUTPUT_FILE),
              new DataDescription(typeof(string), COMMAND_OUTPUT)
            }),
            new OutcomeScenarioData(ERROR_OUTCOME, new DataDescription[]
            {
              new DataDescription(typeof(int), RETURN_CODE),
              new DataDescription(typeof(string), COMMAND_OUTPUT),
              new DataDescription(typeof(string), COMMAND_ERROR_OUTPUT)
            })
          };
        }
        else
        {
          return new OutcomeScenarioData[]
          {
            new OutcomeScenarioData(SUCCESS_OUTCOME, new DataDescription[]
            {
              new DataDescription(typeof(string), COMMAND_OUTPUT)
            }),
            new OutcomeScenarioData(ERROR_OUTCOME, new DataDescription[]
            {
              new DataDescription(typeof(int), RETURN_CODE),
              new DataDescription(typeof(string), COMMAND_OUTPUT),
              new DataDescription(typeof(string), COMMAND_ERROR_OUTPUT)
            })
          };
        }
      }
    }

    public ResultData Run(StepStartData data)
    {
      Process process = new Process();
      process.StartInfo.FileName = GetCommand(data);
      // File.Exists does not search PATH, so a bare program name fails here unless it exists
      // relative to the current directory.
      if (!File.Exists(process.StartInfo.FileName))
        throw new Exception("could not find command: " + process.StartInfo.FileName);

      string workingDirectory = GetWorkingDirectory(data);
      // A missing working directory is created, including any missing parent directories.
      if (!string.IsNullOrEmpty(workingDirectory) && !Directory.Exists(workingDirectory))
        Directory.CreateDirectory(workingDirectory);

      // With a working directory, the temp file gets a GUID name with no extension inside it;
      // otherwise the subclass chooses the path.
      string tempFileName = !string.IsNullOrEmpty(workingDirectory)
        ? Path.Combine(workingDirectory, Guid.NewGuid().ToString())
        : GetTempFileName(data);

      if (!string.IsNullOrEmpty(workingDirectory))
      {
        process.StartInfo.WorkingDirectory = workingDirectory;
      }

      string parameters = GetCommandParameters(data);
      // Without a template, the quoted temp path is the only argument. With one, {0} becomes the
      // unquoted path, e.g. "-i {0} -v" gives "-i C:\work\abc -v", so the template must add quotes
      // itself for paths with spaces; an index such as {1} makes string.Format throw.
      if (string.IsNullOrEmpty(parameters))
      {
        parameters = "\"" + tempFileName + "\"";
      }
      else
      {
        if (!parameters.Contains("{0}"))
          throw new Exception("Parameters must contain {0} so we can subsitute with file name");
        parameters = string.Format(parameters, tempFileName);
      }

      process.StartInfo.Arguments = parameters;
      process.StartInfo.UseShellExecute = GetUseShellExecute();
      // Process.Start requires UseShellExecute to be false when standard streams are redirected.
      process.StartInfo.RedirectStandardOutput = true;
      process.StartInfo.RedirectStandardError = true;

      // The input is checked before the temp file is written and before the try block, so a
      // missing input throws with no file left to delete.
      FileData inputFile = data.Data[FILE_INPUT] as FileData;
      if (inputFile == null)
        throw new Exception("could not find file");

      FileUtilities.WriteFile(new FileInfo(tempFileName), inputFile.Contents);
      try
      {
        process.Start();
        // Standard error is drained asynchronously while standard output is read synchronously;
        // reading one to the end before the other could deadlock if the child fills the other
        // pipe's buffer.
        var errorTask = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        string errorOutput = errorTask.Result;
        process.WaitForExit();

        // Exit code 0 is success; any other value goes to the ErrorCode outcome with the code and
        // both captured streams.
        if (process.ExitCode == 0)
        {
          if (GetLoadFileAfterCompletion())
          {
            // The output keeps the input's file name but carries the bytes the program left in the
            // temp file.
            FileData outputFile = new FileData(inputFile.FileName, FileUtilities.LoadFile(tempFileName));
            return new ResultData(SUCCESS_OUTCOME, new KeyValuePair<string, object>[]
            {
              new KeyValuePair<string, object>(COMMAND_OUTPUT, output),
              new KeyValuePair<string, object>(OUTPUT_FILE, outputFile)
            });
          }
          return new ResultData(SUCCESS_OUTCOME, new KeyValuePair<string, object>[]
          {
            new KeyValuePair<string, object>(COMMAND_OUTPUT, output)
          });
        }

        return new ResultData(ERROR_OUTCOME, new KeyValuePair<string, object>[]
        {
          new KeyValuePair<string, object>(RETURN_CODE, process.ExitCode),
          new KeyValuePair<string, object>(COMMAND_ERROR_OUTPUT, errorOutput),
          new KeyValuePair<string, object>(COMMAND_OUTPUT, output)
        });
      }
      finally
      {
        // Runs on every exit from the try, including exceptions; a working directory created above
        // is kept.
        File.Delete(tempFileName);
      }
    }

    /// <summary>
    /// Virtual so subclasses can add inputs; the base declares only the File entry.
    /// </summary>
    public virtual DataDescription[] InputData
    {
      get
      {
        return new DataDescription[]
        {
          new DataDescription(typeof(FileData), FILE_INPUT)
        };
      }
    }
  }
}
