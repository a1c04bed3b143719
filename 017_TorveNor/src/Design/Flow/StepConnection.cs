/*
 * Models one link between two flow steps in a designer: the source step and its named outcome, the
 * target step, port numbers and waypoint arrays for routing, and per-link styling paired with
 * Override flags. Each setter except Flow's raises PropertyChanged, so listeners can follow edits.
 * Most setters skip the event when the value is unchanged, either by a direct comparison or
 * through ChangeProperty. WritableValue marks what is stored. SkipInComparison marks the step
 * references, the routing data, OverrideLabel and the Flow back-reference, which leaves Id, the
 * outcome name and most styling for comparison.
 */
using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data.ObjectComparison;
using System.Runtime.CompilerServices;
using TorveNor;


namespace TorveNor.Design.Flow
{	
	/// <summary>
	/// Id and FromOutcomeName are classified under "Link Information" and the styling properties
	/// under "Settings".
	/// </summary>
	[CategoryClassification(10, new string[] { "Link Information" })]
    [CategoryClassification(20, new string[] { "Settings" })]
    [CategoryInDialog(new string[] { "Link Information" }, InDialog = false, Collapsed = true)]
    [Writable]
    public sealed class StepConnection: INotifyPropertyChanged, IObjectComparisonDescriptor
    {
		#region local properties.

        // Font's visibility is tied to this flag through PropertyHiddenByValue. ChangeProperty
        // fills in "OverrideFont" as the event name via CallerMemberName.
        [WritableValue]
        [PropertyClassification(63, "Override Font", new string[] { "Settings" })]   
        public bool OverrideFont
        {
            get { return overrideFont; }
            set
            {
                ChangeProperty(ref overrideFont, value);
            }
        }
        // ChangeProperty compares with Object.Equals, so the event fires unless the old and new
        // values are reported equal.
        [WritableValue]
        [PropertyClassification(67, "Font Attributes", new string[] { "Settings" })]
        [PropertyHiddenByValue("OverrideFont", true)]
        public FlowLabelAttributes Font
        {
            get { return font; }
            set
            {
                ChangeProperty(ref font, value);
            }
        }
        // Marked SkipInComparison, while Label itself takes part in comparison.
        [WritableValue]
	    [PropertyClassification(10, "Override Label", new string[] { "Settings" })]
        [SkipInComparison]
	    public bool OverrideLabel {
	        get { return overrideLabel; }
	        set
	        {
	            ChangeProperty(ref overrideLabel, value);
	        }
	    }

        // The backing field starts as an empty string, not null.
        [WritableValue]
		[PropertyClassification(20, "Label", new string[] { "Settings" })]
		[PropertyHiddenByValue("OverrideLabel", true)]
		public string Label {
			get { return label; }
			set
            {
                ChangeProperty(ref label, value);
            }
		}
        [WritableValue]
        [PropertyClassification(30, "Override Stroke Color", new string[] { "Settings" })]
        public bool OverrideColor
        {
            get { return overrideColor; }
            set
            {
                ChangeProperty(ref overrideColor, value);
            }
        }

        // Kept as a string edited through ColorPickerEditor, and it defaults to "black".
        [WritableValue]
        [ColorPickerEditor]
		[PropertyClassification(40, "Stroke Color", new string[] { "Settings" })]
		[PropertyHiddenByValue("OverrideColor", true)]
		public string StrokeColor {
			get{ return strokeColor; }
			set
            {
                ChangeProperty(ref strokeColor, value);
            }
		}
        [WritableValue]
        [PropertyClassification(50, "Override Width", new string[] { "Settings" })]
        public bool OverrideWidth
        {
            get { return overrideWidth; }
            set
            {
                ChangeProperty(ref overrideWidth, value);
            }
        }

        // Defaults to 2. Assigning 2 again gives Object.Equals(2, 2) true, so no event fires.
        // Assigning 3 stores 3 and raises "StrokeWidth".
        [WritableValue]
        [PropertyClassification(60, "Width", new string[] { "Settings" })]
        [PropertyHiddenByValue("OverrideWidth", true)]
        public int StrokeWidth {
			get{ return strokeWidth;}
			set
            {
                ChangeProperty(ref strokeWidth, value);
            }
		}
        [WritableValue]
		[PropertyClassification(70, "Solid Line", new string[] { "Settings" })]
		public bool SolidLine {
			get{ return solidLine; }
			set
            {
                ChangeProperty(ref solidLine, value);
            }
		}
        // Defaults to {4, 2}. Object.Equals on arrays compares references, so assigning a new
        // array with the same numbers still raises the event. Changing the current array in place
        // raises none.
        [WritableValue]
        [PropertyClassification(80, "Dash Array", new string[] { "Settings" })]
        [PropertyHiddenByValue("SolidLine", true, true)]
        public int[] StrokeDashArray {
			get{ return strokeDashArray;}
			set
            {
                ChangeProperty(ref strokeDashArray, value);
            }
		}
		#endregion
		// Each new connection gets a fresh GUID string as Id, and the three-argument constructor
		// chains here so it gets one too.
		public StepConnection()
		{
			Id = Guid.NewGuid().ToString();
		}
		// Assigns through the setters, which call OnPropertyChanged, but no handler can be
		// attached yet during construction.
		public StepConnection(FlowStep fromStep, string fromOutcomeName, FlowStep toStep)
			:this()
		{
			FromStep = fromStep;
			FromOutcomeName = fromOutcomeName;
			ToStep = toStep;
		}
        // A plain auto-property with no change notification and no WritableValue, unlike the link
        // data around it.
        [PropertyHidden]
        [SkipInComparison]
        public Flow Flow { get; set; }

		// String == compares by value, so assigning an equal id returns early and raises nothing.
		[WritableValue]
		[ReadonlyEditor]
		[PropertyClassification(10, "Link Id", new string[] { "Link Information" })]
		public string Id {
			get
			{
				return this.id;
			}
			set
			{
				if(this.id == value)
				{
					return;
				}
				this.id = value;
				this.OnPropertyChanged("Id");
			}
		}
        private string id;

		[WritableValue]
		[PropertyHidden]
        [SkipInComparison]
		public FlowStep FromStep {
			get
			{
				return this.fromStep;
			}
			set
			{
				if (fromStep == value)
				{
					return;
				}
				this.fromStep = value;
				this.OnPropertyChanged("FromStep");
			}
		}

        // Recomputed on every read, so it follows FromStep. It is null when no source step is set.
        [PropertyHidden]
		public string FromStepId
		{
			get
			{
				return FromStep == null ? null : FromStep.Id;
			}
		}

		// Names the outcome of FromStep that this link leaves from. It is shown read-only as "Path
		// Name".
		[WritableValue]
		[ReadonlyEditor]
		[PropertyClassification(20, "Path Name", new string[] { "Link Information" })]
		public string FromOutcomeName {
			get
			{
				return this.fromOutcomeName;
			}
			set
			{
				if(this.fromOutcomeName == value)
				{
					return;
				}
				this.fromOutcomeName = value;
				this.OnPropertyChanged("FromOutcomeName");
			}
		}

		[WritableValue]
		[PropertyHidden]
        [SkipInComparison]
		public FlowStep ToStep {
			get
			{
			    return toStep;
			}
			set
			{
				if (toStep == value)
				{
					return;
				}
				this.toStep = value;
				this.OnPropertyChanged("ToStep");
			}
		}

	    [PropertyHidden]
        [SkipInComparison]
	    public string ToStepId
	    {
	        get
	        {
	            return ToStep == null ? null : ToStep.Id;
	        }
	    }

        // Starts at 0, the int default, until assigned.
        [WritableValue]
        [PropertyHidden]
        [SkipInComparison]
        public int FromPortNumber {
			get
			{
				return this.fromPortNumber;
			}
			set
			{
				if(this.fromPortNumber == value)
				{
					return;
				}
				this.fromPortNumber = value;
				this.OnPropertyChanged("FromPortNumber");
			}
		}

        [WritableValue]
        [PropertyHidden]
        [SkipInComparison]
        public int ToPortNumber {
			get
			{
				return this.toPortNumber;
			}
			set
			{
				if(this.toPortNumber == value)
				{
					return;
				}
				this.toPortNumber = value;
				this.OnPropertyChanged("ToPortNumber");
			}
		}

        [WritableValue]
        [PropertyHidden]
        [SkipInComparison]
        public bool ConnectClosestPorts {
			get
			{
				return this.connectClosestPorts;
			}
			set
			{
				if(this.connectClosestPorts == value)
				{
					return;
				}
				this.connectClosestPorts = value;
				this.OnPropertyChanged("ConnectClosestPorts");
			}
		}

        // Has no equality check, so every assignment raises "Waypoints", even the same array. It
        // may be null because there is no initializer.
        [WritableValue]
        [PropertyHidden]
        [SkipInComparison]
        public StepConnectionWaypoint[] Waypoints
		{
			get
			{
				return this.waypoints;
			}
			set
			{
				waypoints = value;
                this.OnPropertyChanged("Waypoints");
			}
		}

	    // Follows the same pattern as Waypoints but holds a separate array that is never
	    // null-initialized.
	    [WritableValue]
        [PropertyHidden]
        [SkipInComparison]
        public StepConnectionWaypoint[] HWaypoints
	    {
	        get
	        {
	            return this.hWaypoints;
	        }
            set
            {
                hWaypoints = value;
                this.OnPropertyChanged("HWaypoints");
            }
	    }

        #region Event pattern.
        public event PropertyChangedEventHandler PropertyChanged;

        private FlowStep fromStep;
        private string fromOutcomeName;
        private int fromPortNumber;
        private FlowStep toStep;
        private int toPortNumber;
        private StepConnectionWaypoint[] waypoints;
        private bool connectClosestPorts;

        private StepConnectionWaypoint[] hWaypoints;

	    private bool overrideLabel;

	    private bool overrideColor;
        private bool overrideWidth;
	    private bool overrideFont;
	    private FlowLabelAttributes font;
	    private string label = string.Empty;
        private string strokeColor = "black";
        private int strokeWidth = 2;
        private bool solidLine = true;
        private int[] strokeDashArray = new[] { 4, 2 };

        // Does nothing when no handler is attached. The sender is always this connection.
        private void OnPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
	    }

        // Returns false and raises nothing when Object.Equals reports the values equal. Otherwise
        // it writes through the ref, raises the caller's property name, then each extra name, and
        // returns true. Callers here pass two arguments, so propertyName is the setter's name and
        // additionalProperties is empty.
        private bool ChangeProperty<T>(ref T property, T value,
                                       [CallerMemberName] string propertyName = null,
                                       params string[] additionalProperties)
        {
            if (Object.Equals(property, value))
                return false;

            property = value;

            // An explicit null or blank name skips the main event, and only the extra names are
            // raised.
            if (!string.IsNullOrWhiteSpace(propertyName))
                this.OnPropertyChanged(propertyName);

            // The ?? covers an explicitly passed null array, which foreach would otherwise
            // dereference and throw on.
            foreach (var prop in additionalProperties ?? new string[0])
            {
                this.OnPropertyChanged(prop);
            }

            return true;
        }
		#endregion
        // Reads the fields directly. For example, a link from step "A" with no target and outcome
        // "Done" gives "Step Connection: A - to - unknown : Done".
        [PropertyHidden]
	    public string Descriptor
	    {
	        get
	        {
	            var toname = toStep == null ? "unknown": toStep.Id;
	            var fromname = fromStep == null ? "unknown" : fromStep.Id;
	            return "Step Connection: " + fromname + " - to - " + toname + " : " + FromOutcomeName;
	        }
	    }
    }
	/// <summary>
	/// One routing point with integer X and Y, both marked for storage.
	/// </summary>
	[Writable]
	public sealed class StepConnectionWaypoint
	{
		[WritableValue]
		public int X { get; set; }
		[WritableValue]
		public int Y { get; set; }
	}
}
