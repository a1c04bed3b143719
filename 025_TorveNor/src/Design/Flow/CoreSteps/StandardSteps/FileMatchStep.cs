/*
 * Routes an input file to one of several user-named outcomes by testing its extension and size.
 * FileMatchStep holds an ordered list of FileCriteria; each criterion's FileMatchOption entries
 * are combined with OR, while within one option the extension, minimum and maximum size tests are
 * combined with AND. Run returns the first criterion whose options match, passing the same file
 * object through, and otherwise the No Match outcome. Declared outcomes are rebuilt from the
 * criteria on every read, and assigning a different criteria array raises PropertyChanged for
 * OutcomeScenarios.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
  [Writable]
  public class FileMatchOption : IValidationSource
  {
    /// <summary>
    /// A null field means no restriction for that test; all three null match every file.
    /// </summary>
    [WritableValue]
    private string extension = null;
    [WritableValue]
    private int? minSize = null;
    [WritableValue]
    private int? maxSize = null;

    [PropertyClassification("File Extension", 0)]
    public string FileExtension
    {
      get { return extension; }
      set { extension = value; }
    }

    [PropertyClassification("Minimum Size In Bytes", 1)]
    public int? MinimumSizeInBytes
    {
      get { return minSize; }
      set { minSize = value; }
    }

    [PropertyClassification("Maximum Size In Bytes", 2)]
    public int? MaximumSizeInBytes
    {
      get { return maxSize; }
      set { maxSize = value; }
    }

    /// <summary>
    /// A null extension shows as (any), while an empty or blank one shows as (no extension),
    /// matching MatchesFile, where a blank extension matches only files with no extension.
    /// </summary>
    public override string ToString()
    {
      var ext = extension ?? "(any)";
      if (string.IsNullOrWhiteSpace(ext))
        ext = "(no extension)";
      var min = minSize == null ? "(any)" : minSize.Value.ToString();
      var max = maxSize == null ? "(any)" : maxSize.Value.ToString();
      return "Extension: " + ext + ", Min size: " + min + ", Max size: " + max;
    }

    /// <summary>
    /// Equal min and max are allowed and accept exactly that size.
    /// </summary>
    public ValidationIssue[] GetValidationIssues()
    {
      var result = new List<ValidationIssue>();
      if (minSize != null && maxSize != null && minSize.Value > maxSize.Value)
      {
        result.Add(new ValidationIssue("Min size can't be greater than max size"));
      }
      if (MatchesAll)
      {
        result.Add(new ValidationIssue("This option will match all files", "", BreakLevel.Warning));
      }
      return result.ToArray();
    }

    internal bool MatchesAll
    {
      get
      {
        return extension == null && minSize == null && maxSize == null;
      }
    }

    /// <summary>
    /// The extension test ignores case, surrounding spaces and dots, e.g. " .TXT" becomes "txt" and
    /// matches report.txt; only the last extension of the file name counts, so archive.tar.gz
    /// yields gz. Size limits are inclusive: min 100 and max 200 accept lengths 100 through 200.
    /// </summary>
    internal bool MatchesFile(FileData file)
    {
      if (extension != null)
      {
        var ourExt = extension.Trim().ToLower().Replace(".", "");
        var fileExt = Path.GetExtension(file.FileName).ToLower().Replace(".", "");
        if (ourExt != fileExt) return false;
      }
      if (minSize != null)
      {
        if (minSize.Value > file.Length) return false;
      }
      if (maxSize != null)
      {
        if (maxSize.Value < file.Length) return false;
      }
      return true;
    }
  }

  [Writable]
  [ValidationRules]
  public class FileCriteria : IValidationSource
  {
    [WritableValue]
    private string outcomePathName;
    /// <summary>
    /// Null or empty makes the criterion match nothing.
    /// </summary>
    [WritableValue]
    private FileMatchOption[] fileMatchOptions;

    [RequiredProperty("Outcome Path Name is required")]
    [PropertyClassification("Outcome Path Name", 0)]
    public string OutcomePathName
    {
      get { return outcomePathName; }
      set { outcomePathName = value; }
    }

    [PropertyClassification("File Match Options", 1)]
    public FileMatchOption[] FileMatchOptions
    {
      get { return fileMatchOptions; }
      set { fileMatchOptions = value; }
    }

    public override string ToString()
    {
      if (string.IsNullOrWhiteSpace(outcomePathName))
        return "(no name)";
      return outcomePathName;
    }

    /// <summary>
    /// One warning is added per option that matches all files, so two such options give two
    /// warnings.
    /// </summary>
    public ValidationIssue[] GetValidationIssues()
    {
      var result = new List<ValidationIssue>();
      if (fileMatchOptions != null && fileMatchOptions.Length > 0)
      {
        foreach (var option in fileMatchOptions)
        {
          if (option.MatchesAll)
          {
            result.Add(new ValidationIssue("One of this criteria's options will match all files", "", BreakLevel.Warning));
          }
        }
      }
      else
      {
        result.Add(new ValidationIssue("This criteria won't match any files because it has no options defined", "", BreakLevel.Warning));
      }
      return result.ToArray();
    }

    /// <summary>
    /// Options are tried in array order and the first match is enough.
    /// </summary>
    internal bool MatchesFile(FileData file)
    {
      if (fileMatchOptions != null)
      {
        foreach (var option in fileMatchOptions)
        {
          if (option.MatchesFile(file))
            return true;
        }
      }
      return false;
    }
  }

  [EmbeddedElement]
  [AutoRegisterStep("Match File", "Integration", "File")]
  [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
  [Writable]
  public class FileMatchStep : ISyncStep, IStep, IDataProducer, IFlowEntity, IDataConsumer, IValidationSource, INotifyPropertyChanged
  {
    /// <summary>
    /// Input and output share the key File; Run returns the same FileData object it received.
    /// </summary>
    private const string FILE_INPUT = "File";
    private const string FILE_OUTPUT = "File";

    private const string NO_MATCH_OUTCOME = "No Match";


    [WritableValue]
    private FileCriteria[] fileCriteria;

    [PropertyClassification("File Criteria", 0)]
    public FileCriteria[] FileCriteria
    {
      get { return fileCriteria; }
      set
      {
        // Change is detected by reference, so editing elements of the current array raises no
        // notice.
        if (fileCriteria != value)
        {
          fileCriteria = value;
          this.OnPropertyChanged("OutcomeScenarios");
        }
      }
    }



    #region IDataConsumer Members
    public DataDescription[] InputData
    {
      get
      {
        return new DataDescription[]
        {
          new DataDescription(new QuameVex(typeof(FileData)), FILE_INPUT)
        };
      }
    }

    #endregion
    #region IDataProducer Members
    /// <summary>
    /// One scenario per criterion in array order, named by its OutcomePathName even if null, then
    /// No Match last; each carries the file under the same key.
    /// </summary>
    public OutcomeScenarioData[] OutcomeScenarios
    {
      get
      {
        var scenarios = new List<OutcomeScenarioData>();
        if (fileCriteria != null)
        {
          foreach (var criterion in fileCriteria)
          {
            scenarios.Add(new OutcomeScenarioData(
              criterion.OutcomePathName, new DataDescription[]
            {
              new DataDescription(new QuameVex(typeof(FileData)), FILE_OUTPUT)
            }));
          }
        }
        scenarios.Add(new OutcomeScenarioData(
                NO_MATCH_OUTCOME,
                new DataDescription[]
                {
                  new DataDescription(new QuameVex(typeof(FileData)), FILE_OUTPUT)
                }));

        return scenarios.ToArray();
      }
    }
    #endregion
    #region IStep Members

    public ResultData Run(StepStartData data)
    {
      // A missing key and a null value are both rejected as a business rule error.
      if (!data.Data.ContainsKey(FILE_INPUT) || data.Data[FILE_INPUT] == null)
      {
        throw new BusinessRuleException("Missing input: " + FILE_INPUT + " is required.");
      }
      var file = data.Data[FILE_INPUT] as FileData;
      if (fileCriteria != null)
      {
        // Criteria order decides overlaps: a file that fits several criteria goes to the first
        // listed.
        foreach (var criterion in fileCriteria)
        {
          if (criterion.MatchesFile(file))
          {
            return new ResultData(criterion.OutcomePathName, new[] { new DataPair(FILE_OUTPUT, file) });
          }
        }
      }
      return new ResultData(NO_MATCH_OUTCOME, new[] { new DataPair(FILE_OUTPUT, file) });
    }

    #endregion
    #region IValidationSource Members

    /// <summary>
    /// Only an empty or null criteria list is checked here; per-criterion and per-option checks
    /// live in those classes' own GetValidationIssues.
    /// </summary>
    public ValidationIssue[] GetValidationIssues()
    {
      var result = new List<ValidationIssue>();
      if (fileCriteria == null || fileCriteria.Length == 0)
      {
        result.Add(new ValidationIssue("No file criteria specified yet.", "", BreakLevel.Warning));
      }
      return result.ToArray();
    }

    #endregion
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(string propertyName)
    {
      if (this.PropertyChanged != null)
        this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    #endregion
  }

}
