/*
 * Describes a link from one flow step's named outcome to another step. It carries port numbers,
 * routing waypoints and optional label, color, width and dash styling. Most setters raise
 * PropertyChanged only when the value differs. Waypoints and HWaypoints raise it on every
 * assignment. Attributes group visible properties into the Link Information and Settings
 * categories, hide the rest and mark values as writable. The step references are skipped in object
 * comparison, and the Descriptor text identifies the connection instead.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.Data.ObjectComparison;

namespace TorveNor.Design.Flow
{
  [Writable]
  [CategoryClassification(10, "Link Information")]
  [CategoryClassification(20, "Settings")]
  [CategoryInDialog(new string[] { "Link Information" }, InDialog = false, Collapsed = true)]
  public sealed class StepConnection : INotifyPropertyChanged, IObjectComparisonDescriptor
  {
    private string id;
    private FlowStep fromStep;
    private string fromOutcomeName;
    private int fromPortNumber;
    private FlowStep toStep;
    private int toPortNumber;
    private StepConnectionWaypoint[] waypoints;
    private StepConnectionWaypoint[] hWaypoints;
    // Each styling value pairs with an override flag, and PropertyHiddenByValue ties the editor
    // visibility of Label, StrokeColor and StrokeWidth to that flag.
    private bool connectClosestPorts = false;
    private bool overrideLabel = false;
    private string label = string.Empty;
    private bool overrideColor = false;
    private string strokeColor = "black";
    private bool overrideWidth = false;
    private int strokeWidth = 2;
    private bool solidLine = true;
    // Dash pattern of 4 and 2; its editor visibility depends on SolidLine.
    private int[] strokeDashArray = new int[] { 4, 2 };

    // Each new connection gets a fresh GUID string as its Id.
    public StepConnection()
    {
      Id = Guid.NewGuid().ToString();
    }

    // Port numbers stay 0 and the styling fields keep their defaults.
    public StepConnection(FlowStep fromStep, string fromOutcomeName, FlowStep toStep) : this()
    {
      FromStep = fromStep;
      FromOutcomeName = fromOutcomeName;
      ToStep = toStep;
    }

    [PropertyHidden]
    public Flow Flow { get; set; }

    [WritableValue]
    [ReadonlyEditor]
    [PropertyClassification(10, "Link Id", "Link Information")]
    public string Id
    {
      get { return id; }
      set
      {
        if(id == value)
          return;

        id = value;
        OnPropertyChanged("Id");
      }
    }

    // Compared by reference, so assigning the same step instance raises no notification.
    [WritableValue]
    [PropertyHidden]
    [SkipInComparison]
    public FlowStep FromStep
    {
      get { return fromStep; }
      set
      {
        if (fromStep == value)
          return;

        fromStep = value;
        OnPropertyChanged("FromStep");
      }
    }

    [WritableValue]
    [ReadonlyEditor]
    [PropertyClassification(20, "Path Name", "Link Information")]
    public string FromOutcomeName
    {
      get { return fromOutcomeName; }
      set
      {
        if (fromOutcomeName == value)
          return;

        fromOutcomeName = value;
        OnPropertyChanged("FromOutcomeName");
      }
    }

    [WritableValue]
    [PropertyHidden]
    [SkipInComparison]
    public FlowStep ToStep
    {
      get { return toStep; }
      set
      {
        if (toStep == value)
          return;

        toStep = value;
        OnPropertyChanged("ToStep");
      }
    }

    [WritableValue]
    [PropertyHidden]
    public int FromPortNumber
    {
      get { return fromPortNumber; }
      set
      {
        if (fromPortNumber == value)
          return;

        fromPortNumber = value;
        OnPropertyChanged("FromPortNumber");
      }
    }

    [WritableValue]
    [PropertyHidden]
    public int ToPortNumber
    {
      get { return toPortNumber; }
      set
      {
        if (toPortNumber == value)
          return;

        toPortNumber = value;
        OnPropertyChanged("ToPortNumber");
      }
    }

    [WritableValue]
    [PropertyHidden]
    public bool ConnectClosestPorts
    {
      get { return connectClosestPorts; }
      set
      {
        if(connectClosestPorts == value)
          return;

        connectClosestPorts = value;
        OnPropertyChanged("ConnectClosestPorts");
      }
    }

    // Replaces the whole array and notifies even when the same array is assigned again, because no
    // equality check is made.
    [WritableValue]
    [PropertyHidden]
    public StepConnectionWaypoint[] Waypoints
    {
      get { return this.waypoints; }
      set
      {
        waypoints = value;
        OnPropertyChanged("Waypoints");
      }
    }

    [WritableValue]
    [PropertyHidden]
    public StepConnectionWaypoint[] HWaypoints
    {
      get { return this.hWaypoints; }
      set
      {
        hWaypoints = value;
        OnPropertyChanged("HWaypoints");
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    // Raises nothing when no handler is attached.
    private void OnPropertyChanged(string propertyName)
    {
      this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    // Change helper for the styling setters. It compares with Object.Equals, so for
    // StrokeDashArray only the same array reference counts as unchanged; a new array with equal
    // numbers still notifies. CallerMemberName supplies the property name, and any extra names are
    // raised after it, with a null list treated as empty. Returns whether the value changed.
    private bool ChangeProperty<T>(ref T property, T value, [CallerMemberName] string propertyName = null, params string[] additionalProperties)
    {
      //Determine if there is a property change
      if (Object.Equals(property, value))
      {
        return false;
      }
      else
      {
        property = value;
    
        if (!String.IsNullOrWhiteSpace(propertyName))
        {
          OnPropertyChanged(propertyName);
        }
    
        foreach (string additionalProperty in additionalProperties ?? new string[] {})
        {
          OnPropertyChanged(additionalProperty);
        }
    
        return true;
      }
    }

    #endregion //INotifyPropertyChanged Members

    #region IObjectComparisonDescriptor Members

    // Uses "unknown" for a missing step, and the wrapped step's type name when a step has no name.
    // Example: a from step named Start with id 1 and an unnamed to step wrapping EndStep with id 2
    // gives "Step Connection: Start [1] - to - EndStep [2]".
    [PropertyHidden]
    public string Descriptor
    {
      get
      {
        //still construct string even if FromStep/ToStep is null
        string descriptionTo = toStep == null ? "unknown" : (toStep.Name ?? toStep.WrappedStep.GetType().Name) + " [" + toStep.Id + "]";
        string descriptionFrom = fromStep == null ? "unknown" : (fromStep.Name ?? fromStep.WrappedStep.GetType().Name) + " [" + fromStep.Id + "]";

        return "Step Connection: " + descriptionFrom + " - to - " + descriptionTo;
      }
    }

    #endregion //IObjectComparisonDescriptor Members

    #region Styling
    [WritableValue]
    [PropertyClassification(10, "Override Label", "Settings")]
    public bool OverrideLabel
    {
      get { return overrideLabel; }
      set
      {
        this.ChangeProperty(ref overrideLabel, value);
      }
    }

    [WritableValue]
    [PropertyClassification(20, "Label", "Settings")]
    [PropertyHiddenByValue("OverrideLabel", true)]
    public string Label
    {
      get { return label; }
      set
      {
        this.ChangeProperty(ref label, value);
      }
    }

    [WritableValue]
    [PropertyClassification(30, "Override Stroke Color", "Settings")]
    public bool OverrideColor
    {
      get { return overrideColor; }
      set
      {
        this.ChangeProperty(ref overrideColor, value);
      }
    }

    [WritableValue]
    [ColorPickerEditor]
    [PropertyClassification(40, "Stroke Color", "Settings")]
    [PropertyHiddenByValue("OverrideColor", true)]
    public string StrokeColor
    {
      get { return strokeColor; }
      set
      {
        this.ChangeProperty(ref strokeColor, value);
      }
    }
        
    [WritableValue]
    [PropertyClassification(50, "Override Width", "Settings")]
    public bool OverrideWidth
    {
      get { return overrideWidth; }
      set
      {
        this.ChangeProperty(ref overrideWidth, value);
      }
    }

    [WritableValue]
    [PropertyClassification(60, "Width", "Settings")]
    [PropertyHiddenByValue("OverrideWidth", true)]
    public int StrokeWidth
    {
      get { return strokeWidth; }
      set
      {
        this.ChangeProperty(ref strokeWidth, value);
      }
    }

    [WritableValue]
    [PropertyClassification(70, "Solid Line", "Settings")]
    public bool SolidLine
    {
      get { return solidLine; }
      set
      {
        this.ChangeProperty(ref solidLine, value);
      }
    }

    [WritableValue]
    [PropertyClassification(80, "Dash Array", "Settings")]
    [PropertyHiddenByValue("SolidLine", true, hidePropertyIfResultIsEqualToValue: true)]
    public int[] StrokeDashArray
    {
      get { return strokeDashArray; }
      set
      {
        this.ChangeProperty(ref strokeDashArray, value);
      }
    }
    #endregion

  }
}
