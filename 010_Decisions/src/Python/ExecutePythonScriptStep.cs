/*
 * Defines the flow step created for a stored PythonScript entity. Setting ScriptId loads the
 * script record through the ORM and copies its declared input names, which become the step's
 * string inputs. Run gathers those inputs' values in order, skipping absent or empty ones, and
 * runs the script's stored file with the record's interpreter path and working directory via
 * PythonUtilities.ExecutePythonScript. Results go to Success as ScriptOutput or to Error as
 * ScriptError. ScriptId and inputs are marked writable, so they are saved with the step.
 */
using System;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;

namespace Decisions.Python
{
  [Writable]
  public class ExecutePythonScriptStep : ISyncStep, IDataConsumer
  {

    private const string SCRIPT_ERROR_OUTPUT_NAME = "ScriptError";
    private const string SCRIPT_SUCCESS_OUTPUT_NAME = "ScriptOutput";
    private const string SCRIPT_ERROR_PATH = "Error";
    private const string SCRIPT_SUCCESS_PATH = "Success";

    private string scriptId;
    [PropertyHidden]
    [WritableValue]
    public string ScriptId
    {
      get { return scriptId; }
      // Every assignment, including the one in the constructor, triggers the database load, so an
      // unknown id throws from this setter.
      set
      {
        scriptId = value;
        InitializeStep();
      }
    }
    /// <summary>
    /// This field is not marked writable. InitializeStep fetches only while it is null, so a later
    /// ScriptId change keeps the script loaded first.
    /// </summary>
    private PythonScript pythonScript;

    /// <summary>
    /// The saved copy of the script's input names, which drives both InputData and the parameter
    /// order in Run.
    /// </summary>
    [WritableValue]
    private string[] inputs;
    private Log logger = new Log("ExecutePythonScriptStep");
    
    public ExecutePythonScriptStep() { }
    public ExecutePythonScriptStep(string scriptId)
    {
      ScriptId = scriptId;
    }

    public OutcomeScenarioData[] OutcomeScenarios
    {
      get
      {
        return new OutcomeScenarioData[]
        {
          new OutcomeScenarioData(SCRIPT_SUCCESS_PATH, new DataDescription[]
          {
            new DataDescription(typeof(string), SCRIPT_SUCCESS_OUTPUT_NAME)
          }),
          new OutcomeScenarioData(SCRIPT_ERROR_PATH, new DataDescription[]
          {
            new DataDescription(typeof(string), SCRIPT_ERROR_OUTPUT_NAME)
          })
        };
      }
    }

    /// <summary>
    /// Null until a script has been loaded; otherwise one string input for each stored name.
    /// </summary>
    public DataDescription[] InputData => inputs?.Select(
      input => new DataDescription(new QuameVex(typeof(string)), input, false, true)).ToArray();

    public ResultData Run(StepStartData data)
    {
      // The interpreter path comes from the script record here, not from the module settings read
      // by the generic step.
      if (string.IsNullOrEmpty(pythonScript.PythonPath))
      {
        return new ResultData(SCRIPT_ERROR_PATH, new List<DataPair>
        {
          new DataPair(SCRIPT_ERROR_OUTPUT_NAME, "Python path not defined. Please add it in python module settings or in script.")
        }.ToArray());
      }

      try
      {
        var scriptParams = new List<string>();
        // Parameters are positional and missing or empty values are dropped, so later ones shift
        // left. For example, inputs [a, b, c] with b empty pass [value of a, value of c].
        foreach (string inputPath in inputs ?? new string[0])
        {
          if (data.Data.ContainsKey(inputPath) && !string.IsNullOrEmpty((data.Data as IDictionary<string, object>)[inputPath] as string))
          {
            scriptParams.Add((data.Data as IDictionary<string, object>)[inputPath] as string);
          }
        }

        string output = null;
        string error = null;
        Decisions.ML.Python.PythonUtilities.ExecutePythonScript(pythonScript.ScriptFile, pythonScript.PythonPath, scriptParams.ToArray(), pythonScript.WorkingDirectory, out output, out error);

        // As in the generic step, any error text selects Error and the output is discarded.
        if (!string.IsNullOrEmpty(error))
        {
          return new ResultData(SCRIPT_ERROR_PATH, new List<DataPair>
          {
            new DataPair(SCRIPT_ERROR_OUTPUT_NAME, error)
          }.ToArray());
        }

        return new ResultData(SCRIPT_SUCCESS_PATH, new List<DataPair>
        {
          new DataPair(SCRIPT_SUCCESS_OUTPUT_NAME, output)
        }.ToArray());

      }
      catch (Exception e)
      {
        logger.Error(e);
        return new ResultData(SCRIPT_ERROR_PATH, new List<DataPair>
        {
          new DataPair(SCRIPT_ERROR_OUTPUT_NAME, e.Message)
        }.ToArray());
      }
    }

    /// <summary>
    /// Fetches the PythonScript whose id is scriptId, throws if there is none, and copies its
    /// Inputs into the writable field.
    /// </summary>
    private void InitializeStep()
    {
      if (pythonScript == null)
      {
        var orm = new ORM<PythonScript>();
        pythonScript = orm.Fetch(scriptId);
        if (pythonScript == null)
        {
          throw new Exception("could not find script object with id: " + scriptId);
        }
        inputs = pythonScript.Inputs;
      }
    }
  }
}
