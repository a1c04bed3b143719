/*
 * Defines a flow step that runs a Python script passed in as a file input and routes the result to
 * a Success or Error outcome. The designer reads InputData and OutcomeScenarios to build three
 * inputs and two outcomes that each carry one string. At run time, Run checks the interpreter path
 * in the module settings, takes the script file, parameters and working directory from the step
 * data, and hands them to PythonUtilities.ExecutePythonScript. A missing path or file, any error
 * text and any thrown exception all end on Error with a message.
 */
using Decisions.Python;
using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.IO;

namespace Decisions.ML.Python
{
  [AutoRegisterStep("Execute Python Script", "Integration", "Python")]
  public class ExecutePythonScriptGenericStep : IDataConsumer, ISyncStep, IDataProducer
  {
    /// <summary>
    /// Each name serves as the key looked up in StepStartData.Data and as the name of the data item
    /// on the matching outcome, so renaming one changes what flows must map.
    /// </summary>
    private const string PYTHON_SCRIPT_FILE = "Script File";
    private const string WORKING_DIRECTORY = "Working Directory";
    private const string PARAMETERS = "Parameters";
    private const string SUCCESS_PATH = "Success";
    private const string ERROR_PATH = "Error";
    private Log logger = new Log("ExecutePythonScriptGenericStep");

    /// <summary>
    /// The list is rebuilt on every read. Run requires the script file, but it treats a missing
    /// Parameters entry as an empty array and a missing Working Directory as null.
    /// </summary>
    public DataDescription[] InputData
    {
      get
      {
        return new List<DataDescription>()
        {
          new DataDescription(typeof(FileData), PYTHON_SCRIPT_FILE),
          new DataDescription(typeof(string), WORKING_DIRECTORY),
          new DataDescription(typeof(string), PARAMETERS, true)
        }.ToArray();
      }
    }

    public OutcomeScenarioData[] OutcomeScenarios
    {
      get
      {
        List<OutcomeScenarioData> scenarios = new List<OutcomeScenarioData>();
        scenarios.Add(new OutcomeScenarioData(SUCCESS_PATH, new DataDescription(typeof(string), SUCCESS_PATH)));
        scenarios.Add(new OutcomeScenarioData(ERROR_PATH, new DataDescription(typeof(string), ERROR_PATH)));

        return scenarios.ToArray();
      }
    }

    /// <summary>
    /// Read from the module settings on each access rather than stored, so a settings change
    /// applies to the next Run.
    /// </summary>
    [PropertyHidden]
    public string PythonPath
    {
      get
      {
        var settings = ModuleSettingsAccessor<PythonModuleSettings>.GetSettings();
        return settings.PythonPath;
      }
    }

    public ResultData Run(StepStartData data)
    {
      try
      {
        // This check runs before any input is read, so a missing interpreter path is reported
        // ahead of a missing file.
        if (string.IsNullOrEmpty(PythonPath))
        {
          return new ResultData(ERROR_PATH, new List<DataPair>
          {
            new DataPair(ERROR_PATH, "Python path not defined. Please add it in python module settings.")
          }.ToArray());
        }

        if (!data.Data.ContainsKey(PYTHON_SCRIPT_FILE) || data.Data[PYTHON_SCRIPT_FILE] == null)
        {
          return new ResultData(ERROR_PATH, new List<DataPair>
          {
            new DataPair(ERROR_PATH, "File could not be null.")
          }.ToArray());
        }

        string output = null;
        string error = null;

        FileData pythonScriptFile = data.Data[PYTHON_SCRIPT_FILE] as FileData;
        string[] parameters = data.Data.ContainsKey(PARAMETERS) ? data.Data[PARAMETERS] as string[] : new string[0];
        // A null working directory is passed on as is.
        string workingPath = data.Data.ContainsKey(WORKING_DIRECTORY) ? data.Data[WORKING_DIRECTORY] as string : null;

        PythonUtilities.ExecutePythonScript(pythonScriptFile.Contents, PythonPath, parameters, workingPath, out output, out error);
        // Any text on the error stream counts as failure, even if output was also produced; that
        // output is then dropped.
        if (!string.IsNullOrEmpty(error))
        {
          return new ResultData(ERROR_PATH, new List<DataPair> { new DataPair(ERROR_PATH, error) }.ToArray());
        }
        return new ResultData(SUCCESS_PATH, new List<DataPair> { new DataPair(SUCCESS_PATH, output) }.ToArray());
      }
      catch (Exception e)
      {
        // Exceptions are logged and turned into an Error outcome carrying only the message, so the
        // flow takes the Error path instead of faulting.
        logger.Error(e);
        return new ResultData(ERROR_PATH, new List<DataPair>
        {
          new DataPair(ERROR_PATH, e.Message)
        }.ToArray());
      }
    }
  }
}
