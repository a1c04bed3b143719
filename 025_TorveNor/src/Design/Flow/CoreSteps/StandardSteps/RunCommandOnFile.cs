/*
 * Configurable step that runs a user-chosen command line program on the incoming file, answering
 * the base class's getters from its four stored settings. The working directory is not a stored
 * setting but an extra string input added to the base InputData and read on each run. When no
 * working directory is given, the base class takes a fresh file from Path.GetTempFileName as the
 * temp path.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Xml;
using System;
using System.Collections.Generic;
using System.IO;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Linq;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
  [EmbeddedElement]
  [AutoRegisterStep("Run Command Line Program On File", "Integration", "Files")]
  [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
  [Writable]
  public class RunCommandOnFile : AbstractRunFileCommand, IValidationSource
  {
    /// <summary>
    /// Input key for the optional working directory, declared in InputData and read by
    /// GetWorkingDirectory.
    /// </summary>
    private const string WORKING_DIRECTORY = "Working Directory";

    [WritableValue]
    private string command;
    [WritableValue()]
    private string parmString;
    [WritableValue]
    private bool useShellExecute = false;
    [WritableValue]
    private bool loadFileOnCompletion = false;

    /// <summary>
    /// Path to the program; the base class requires it to name an existing file.
    /// </summary>
    [PropertyClassification("Setup", 0)]
    [EmptyStringRule()]
    public string Command
    {
      get
      {
        return command;
      }
      set
      {
        command = value;
      }
    }

    /// <summary>
    /// Optional argument template; when set it must contain {0}, which is replaced by the temp file
    /// path.
    /// </summary>
    [PropertyClassification("Setup", 1)]
    public string ParameterString
    {
      get
      {
        return parmString;
      }
      set
      {
        parmString = value;
      }
    }

    [PropertyClassification("Setup", 2)]
    public bool UseShellExecute
    {
      get
      {
        return useShellExecute;
      }
      set
      {
        useShellExecute = value;
      }
    }


    [PropertyClassification("Setup", 3)]
    public bool LoadFileOnCompletion
    {
      get
      {
        return loadFileOnCompletion;
      }
      set
      {
        loadFileOnCompletion = value;
      }
    }


    protected override string GetCommand(StepStartData data)
    {
      return command;
    }

  protected override string GetTempFileName(StepStartData data)
    {
      // Path.GetTempFileName creates an empty file and returns its path; the base class overwrites
      // it with the input and deletes it after the run.
      return Path.GetTempFileName();
    }

    protected override string GetWorkingDirectory(StepStartData data)
    {
      // A missing key or a non-string value yields null, which makes the base class use
      // GetTempFileName.
      return data.ContainsKey( WORKING_DIRECTORY ) ? data[WORKING_DIRECTORY] as string : null;
    }

    protected override string GetCommandParameters(StepStartData data)
    {
      return parmString;
    }

    protected override bool GetLoadFileAfterCompletion()
    {
      return loadFileOnCompletion;
    }

    protected override bool GetUseShellExecute()
    {
      return useShellExecute;
    }

    public override DataDescription[] InputData
    {
      get
      {
        var extraItems = new List<DataDescription>( base.InputData );
        extraItems.Add( new DataDescription( typeof( string ), WORKING_DIRECTORY ) );
        return extraItems.ToArray();
      }
    }

    /// <summary>
    /// Repeats the base class's run-time {0} check so the problem is reported on ParameterString at
    /// design time.
    /// </summary>
    public ValidationIssue[] GetValidationIssues()
    {
      if ( !string.IsNullOrEmpty( parmString ) && !parmString.Contains( "{0}" ) )
      {
        return new ValidationIssue[]
        {
          new ValidationIssue("Must contain {0} for file name location")
          {
            ReferenceProperty = "ParameterString"
          }
        };
      }
      return new ValidationIssue[0];
    }

  }
}
