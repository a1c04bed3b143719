/*
 * Holds the editable settings for adding a schedule to a folder, and defines the time interval
 * that schedule calculations return. Each setter of AddScheduleAvailablity raises PropertyChanged.
 * The class also exposes a CompositeContextProvider with two entries: a "Schedule" entry that
 * reflects the object itself, and a "Schedule Data" entry that reflects an extra settings object
 * chosen by ScheduleType. Changing ScheduleType rebuilds that second entry. The DayOfWeek,
 * Monthly, EveryXDays and EveryXMonths add classes are those extra settings objects.
 * CalculationResult is a start and end pair that rejects an end before its start, carries a
 * comma-joined list of scheduler names, and supports overlap tests, union, intersection and
 * removal.
 */
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using System.ComponentModel;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.Scheduling
{
    /// <summary>
    /// Bindable model for a new schedule in one folder. The folder id is fixed at construction. The
    /// provider and extra settings object are built lazily and kept in the private fields provider
    /// and extraData.
    /// </summary>
    [ValidationRules]
	class AddScheduleAvailablity : INotifyPropertyChanged {
		private readonly String _folderId;
        private String name;

		private ScheduleAddType _scheduleType;
		/// <summary>
		/// Zero ticks, which is DateTime.MinValue, marked as UTC, until the user picks a start.
		/// </summary>
		private DateTime _startDateTime = new DateTime(0L, DateTimeKind.Utc);
        private CompositeContextProvider provider;
        private object extraData;
		private DateTime? _endDateTime = null;
		private ScheduleType _typeOfSchedule;
		/// <summary>
		/// New schedules default to eight-hour occurrences.
		/// </summary>
		private TimeSpan _length = new TimeSpan(8, 0, 0);
		private int? _maxOccurances = null;
		private ScheduleEndType _endType;

        public AddScheduleAvailablity(String folderId)
        {
			_folderId = folderId;
        }

        [PropertyHidden]
        public String FolderId {
            get {
                return _folderId;
            }
        }

        [PropertyClassification(new string[]{"Information"}, 0)]
        [EmptyStringRule]
        public String Name {
            get { return name; }
            set { name = value; OnPropertyChanged("Name"); }
        } 
        
        [PropertyClassification(new string[] { "Information" }, 1)]
        [DateTimeEditor]
        public DateTime StartDateTime {
			get { return _startDateTime; }
			set { _startDateTime = value; OnPropertyChanged("StartDateTime"); }
		}

        [PropertyClassification(new string[] { "Information" }, 2)]
		public ScheduleType TypeOfSchedule {
			get { return _typeOfSchedule; }
			set { _typeOfSchedule = value; OnPropertyChanged("TypeOfSchedule"); }
		}

        [PropertyClassification(new string[] { "Information" }, 3)]		
		public TimeSpan Length {
			get { return _length; }
			set { _length = value; OnPropertyChanged("Length"); }
		}

        [PropertyClassification(new string[] { "Information" }, 9)]	
		public ScheduleEndType EndType
		{
			get { return _endType; }
			set { _endType = value; OnPropertyChanged("EndType"); }
		}

        [PropertyClassification(new string[] { "Information" }, 10)]	
        [DateTimeEditor]        
        [PropertyHiddenByValue("EndType", ScheduleEndType.ByDate, false)]		
		public DateTime? EndDateTime
		{
			get { return _endDateTime; }
			set { _endDateTime = value; OnPropertyChanged("EndDateTime"); }
		}

		[PropertyClassification(new string[] { "Information" }, 10)]
        [PropertyHiddenByValue("EndType", ScheduleEndType.ByOccurances, false)]			  
		public int? MaxOccurances
		{
            get { return _maxOccurances; }
            set { _maxOccurances = value; OnPropertyChanged("MaxOccurances"); }
        }



        [PropertyClassification(new string[] { "Information" }, 4)]	
		public ScheduleAddType ScheduleType {
			get { return _scheduleType; }
			// The provider is refreshed after the event is raised, so the "Schedule Data" entry
			// switches to the settings object matching the new type.
			set { _scheduleType = value; OnPropertyChanged("ScheduleType"); RefreshContextProvider(); }
		}

        /// <summary>
        /// The provider field is assigned before RefreshContextProvider runs. That way the
        /// GetProvider calls made inside the refresh return this same instance instead of building
        /// another one.
        /// </summary>
        public CompositeContextProvider GetProvider()
        {
            if (provider == null){
                provider = new CompositeContextProvider();
                provider.AddProvider("Schedule", new ReflectionContextProvider(this));                
                RefreshContextProvider();                
            }

            return provider;
        }
		
		/// <summary>
		/// This getter changes state. It keeps the current extraData when its exact runtime type
		/// already fits ScheduleType, and otherwise replaces it with a fresh default object. A
		/// single-occurrence schedule clears it to null. Any other ScheduleType value leaves it
		/// unchanged.
		/// </summary>
		public Object ExtraDataObject {
			get {				
				switch (ScheduleType) {
					case ScheduleAddType.SingleOccuranceSchedule:
						if (extraData != null)
							extraData = null;
						break;
					// Daily, first-day-of-month and last-day-of-month all use
					// DayOfWeekScheduleAdd. Switching among these three keeps the day choices
					// already made.
					case ScheduleAddType.DailySchedule:						
                        if (extraData == null || extraData.GetType() != typeof(DayOfWeekScheduleAdd))
							extraData = new DayOfWeekScheduleAdd();
						break;
					case ScheduleAddType.EveryXDaysSchedule:
                        if (extraData == null || extraData.GetType() != typeof(EveryXDaysScheduleAdd))
							extraData = new EveryXDaysScheduleAdd();
						break;
					case ScheduleAddType.EveryXMonthsSchedule:
                        if (extraData == null || extraData.GetType() != typeof(EveryXMonthsScheduleAdd))
                            extraData = new EveryXMonthsScheduleAdd();
						break;
					case ScheduleAddType.FirstDayOfMonthSchedule:						
                        if (extraData == null || extraData.GetType() != typeof(DayOfWeekScheduleAdd))
							extraData = new DayOfWeekScheduleAdd();
						break;
					case ScheduleAddType.LastDayOfMonthSchedule:
                        if (extraData == null || extraData.GetType() != typeof(DayOfWeekScheduleAdd))
							extraData = new DayOfWeekScheduleAdd();
						break;
					// The check uses the exact type through GetType, not "is". An
					// EveryXMonthsScheduleAdd, although derived from MonthlyScheduleAdd, is
					// therefore replaced when switching to Monthly, and its values are lost.
					case ScheduleAddType.MonthlySchedule:
                        if (extraData == null || extraData.GetType() != typeof(MonthlyScheduleAdd))
							extraData = new MonthlyScheduleAdd();
						break;
				}
				
				return extraData;
			}
		}

        /// <summary>
        /// Removes any earlier "Schedule Data" entry first, then adds one for the current extra
        /// object. When the extra object is null, as for a single occurrence, no entry remains.
        /// Both reads of ExtraDataObject here return the same instance because the type already
        /// matches after the first read.
        /// </summary>
        private void RefreshContextProvider() {
            
            if (GetProvider().ProviderExists("Schedule Data")) 
                GetProvider().RemoveProvider("Schedule Data");
            
            if (ExtraDataObject != null)
            {
                GetProvider().AddProvider("Schedule Data", new ReflectionContextProvider(ExtraDataObject));                
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            // The handler is copied to a local so that a subscriber removed between the null check
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// Every day starts as selected.
    /// </summary>
    public class DayOfWeekScheduleAdd {
		private bool _thursday = true;
		private bool _wedneday = true;
		private bool _tuesday = true;
		private bool _monday = true;
		private bool _friday = true;
		private bool _saturday = true;
		private bool _sunday = true;
		
		[PropertyClassification(new string[] { "Day Info" }, 1)]
		public bool Monday {
			get { return _monday; }
			set { _monday = value; }
		}

		
		[PropertyClassification(new string[] { "Day Info" }, 2)]
		public bool Tuesday {
			get { return _tuesday; }
			set { _tuesday = value; }
		}
				
		[PropertyClassification(new string[] { "Day Info" }, 3)]
		public bool Wedneday {
			get { return _wedneday; }
			set { _wedneday = value; }
		}

		[PropertyClassification(new string[] { "Day Info" }, 4)]
		public bool Thursday {
			get { return _thursday; }
			set { _thursday = value; }
		}
		
		[PropertyClassification(new string[] { "Day Info" }, 5)]
		public bool Friday {
			get { return _friday; }
			set { _friday = value; }
		}
		
		[PropertyClassification(new string[] { "Day Info" }, 6)]
		public bool Saturday {
			get { return _saturday; }
			set { _saturday = value; }
		}
		[PropertyClassification(new string[] { "Day Info" }, 7)]
		public bool Sunday {
			get { return _sunday; }
			set { _sunday = value; }
		}

	}

	/// <summary>
	/// Adds the day-of-month settings to the weekday choices. DayOfMonth defaults to 1. Both
	/// properties share classification order 1.
	/// </summary>
	public class MonthlyScheduleAdd : DayOfWeekScheduleAdd {
		
		private int _dayOfMonth = 1;
		
		[PropertyClassification(new string[] { "Month Info" }, 1)]
		public int DayOfMonth {
			get { return _dayOfMonth; }
			set { _dayOfMonth = value; }
		}
		
		[PropertyClassification(new string[] { "Month Info" }, 1)]
		public PriorOrNext ComputeAvailablityType {
			get;
			set;
		}
	}

	/// <summary>
	/// Defaults to an interval of 2.
	/// </summary>
	public class EveryXDaysScheduleAdd {
		
		private int _everyXDays = 2;
		
		[PropertyClassification(new string[] { "Day Info" }, 0)]
		public int EveryXDays {
			get { return _everyXDays; }
			set { _everyXDays = value; }
		}
	}
	
	public class EveryXMonthsScheduleAdd : MonthlyScheduleAdd {
		
		private int _everyXMonths = 1;
		
		[PropertyClassification(new string[] { "Month Info" }, 0)]
		public int EveryXMonths {
			get { return _everyXMonths; }
			set { _everyXMonths = value; }
		}
	}
	
    /// <summary>
    /// A closed time span. The constructors and setters keep endDate at or after startDate and
    /// throw LoggedException otherwise. Instances sort by StartDate.
    /// </summary>
    [DataContract]
    public class CalculationResult : IComparable
    {
        private DateTime startDate;
        private DateTime endDate;

        /// <summary>
        /// Leaves both dates at DateTime.MinValue. On such an object, setting StartDate before
        /// EndDate throws, because the end would then precede the start. Set EndDate first.
        /// </summary>
        public CalculationResult()
        {
        }

        public CalculationResult(DateTime startDate, DateTime endDate)
        {
            this.startDate = startDate;
            this.endDate = endDate;

            if (endDate < startDate)
                throw new LoggedException("End Date cannot be less than start date");
        }

        public CalculationResult(DateTime startDate, DateTime endDate, String schedulers)
            : this(startDate, endDate)
        {
            Schedulers = schedulers;
        }

        [DataMember]
        public DateTime StartDate
        {
            get
            {
                return startDate;
            }
            set
            {
                // The field is assigned before the check, so after the exception the object still
                // holds the rejected start. The same is true of EndDate.
                startDate = value;
                if(endDate < startDate)
                    throw new LoggedException("End Date cannot be less than start date");
            }
        }

        [DataMember]
        public DateTime EndDate
        {
            get
            {
                return endDate;
            }
            set
            {
                endDate = value;
                if (endDate < startDate)
                    throw new LoggedException("End Date cannot be less than start date");
            }
        }

        [DataMember]
        public string Schedulers { get; set; }

        [DataMember]
        public String ScheduleFolderName { get; set; }

        /// <summary>
        /// The first name is stored as it is, and later names are appended after ", ". For example,
        /// adding "A" and then "B" gives "A, B". A null name on an empty list leaves Schedulers
        /// null.
        /// </summary>
        public void AddScheduler(String schedulerName)
        {
            if(Schedulers == null)
            {
                Schedulers = schedulerName;
                return;
            }

            Schedulers += ", " + schedulerName;
        }

        /// <summary>
        /// Bounds are inclusive, so spans that only touch intersect. For example, 1–3 and 3–5 share
        /// the point 3 and return true.
        /// </summary>
        public bool Intersects(CalculationResult otherResult)
        {
            if (FallsInRange(startDate, endDate, otherResult.startDate))
                return true;

            if (FallsInRange(otherResult.startDate, otherResult.endDate, startDate))
                return true;

            if (startDate > otherResult.startDate && endDate < otherResult.endDate)
                return true;

            if (startDate < otherResult.startDate && endDate > otherResult.endDate)
                return true;

            if (FallsInRange(otherResult.startDate, otherResult.endDate, endDate))
                return true;

            if (FallsInRange(startDate, endDate, otherResult.endDate))
                return true;

            return false;
        }

        /// <summary>
        /// Both ends are inclusive.
        /// </summary>
        public static bool FallsInRange(DateTime begin, DateTime end, DateTime toEval)
        {
            return (begin <= toEval && toEval <= end);
        }

        /// <summary>
        /// Requires an overlap and returns the span from the earlier start to the later end. For
        /// example, 1–3 and 2–5 give 1–5. Scheduler names go through AddScheduler, so a null list
        /// on either side is skipped.
        /// </summary>
        public CalculationResult Union(CalculationResult otherResult)
        {
            if (!Intersects(otherResult))
                throw new LoggedException("does not intersect, cannot union");

            DateTime begin = this.startDate > otherResult.StartDate ? otherResult.startDate : this.startDate;
            DateTime end = this.endDate > otherResult.EndDate ? this.endDate : otherResult.endDate;
            CalculationResult result=new CalculationResult( begin, end);
            result.AddScheduler(this.Schedulers);
            result.AddScheduler(otherResult.Schedulers);
            return result;
        }

        public CalculationResult Intersect(CalculationResult otherResult)
        {
            if (!Intersects(otherResult))
                throw new LoggedException("does not intersect, cannot calculate intersection");

            // The names are concatenated directly, so a null on one side yields a leading or
            // trailing ", ".
            string schedulers = Schedulers + ", " + otherResult.Schedulers;
            // The later start and the earlier end. For example, 1–3 intersected with 2–5 gives
            // 2–3.
            var begin = this.startDate < otherResult.StartDate ? otherResult.startDate : this.startDate;
            var end = this.endDate > otherResult.EndDate ? otherResult.endDate : this.endDate;
            return new CalculationResult(begin, end, schedulers);
        }

        /// <summary>
        /// Returns what remains of this span after cutting out otherResult. The result is empty
        /// when the other span covers this one. It holds two pieces when the other lies inside, for
        /// example 1–10 minus 4–6 gives 1–4 and 6–10. Otherwise it holds one piece.
        /// </summary>
        public CalculationResult[] Remove(CalculationResult otherResult)
        {
            if (!Intersects(otherResult))
                throw new LoggedException("does not intersect, cannot remove");

            string schedulers = Schedulers + ", " + otherResult.Schedulers;

            // exact contains
            if (otherResult.StartDate <= this.StartDate && otherResult.EndDate >= this.EndDate)
                return AbstractSchedule.EMPTY;

            // double removal
            if (otherResult.startDate >= startDate && otherResult.endDate <= endDate)
            {
                // The other span lies inside this one. Its start and end become the cut points of
                // the two pieces.
                return new CalculationResult[2]{
                    new CalculationResult(this.StartDate, otherResult.StartDate, schedulers),
                    new CalculationResult(otherResult.EndDate, this.EndDate, schedulers)
                };
            }

            // remove end
            if (otherResult.startDate > startDate)
            {
                // The other span starts after this one but runs past its end, so the tail is cut
                // off. If this test fails, the other span starts at or before this one and ends
                // inside it, so the final case keeps the part from its end onward.
                return new CalculationResult[1]{
                    new CalculationResult(this.StartDate, otherResult.StartDate, schedulers)
                };
            }

            // remove start
            return new CalculationResult[1]{
				new CalculationResult(otherResult.EndDate, this.EndDate, schedulers)
			};
        }

        /// <summary>
        /// Compares by StartDate only. Any object that is not a CalculationResult, null included,
        /// compares equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is CalculationResult)
            {
                return this.StartDate.CompareTo((obj as CalculationResult).StartDate);
            }
            return 0;
        }

        public override string ToString()
        {
            return "Result " + startDate.ToString() + " -- " + endDate.ToString();
        }
    }

    /// <summary>
    /// A calculation result tagged with the folder it came from. The three folder fields are plain
    /// values with no checks.
    /// </summary>
    [DataContract]
    public class CalculationResultWithFolder : CalculationResult
    {
        private string folderId;
        private string folderName;
        private string folderPath;

        [DataMember]
        public String FolderId
        {
            get
            {
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }

        [DataMember]
        public String FolderName
        {
            get
            {
                return folderName;
            }
            set
            {
                folderName = value;
            }
        }

        [DataMember]
        public String FolderPath
        {
            get
            {
                return folderPath;
            }
            set
            {
                folderPath = value;
            }
        }
    }
}
