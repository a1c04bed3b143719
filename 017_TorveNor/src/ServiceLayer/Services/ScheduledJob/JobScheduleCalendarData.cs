/*
 * Backs a property-grid calendar picker. Reading CalendarOf scans the public subclasses of
 * JobScheduleCalendar into a map from short name to full name. Setting CalendarType looks the
 * chosen short name up in that map, creates that subclass as Calendar, and registers a reflection
 * provider for it under CALENDAR_DATA. The map is filled only by the CalendarOf getter, so it must
 * be read before CalendarType is set to a non-null name. The provider-taking constructor must also
 * have been used, because the setter calls into Provider.
 */
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Holds JobScheduleCalendarData for propertyGrid
    /// </summary>
    public class JobScheduleCalendarData 
    {
        public const string CALENDAR_DATA = "Calendar Information";

        public JobScheduleCalendarData() { }

        public JobScheduleCalendarData(CompositeContextProvider provider) 
        {
            this.Provider = provider;
        }

        protected CompositeContextProvider Provider { get; set; }

        /// <summary>
        ///  Scheduled Calendar
        /// </summary>
        [PropertyHidden]
        public JobScheduleCalendar Calendar { get; set; }

        private string calendarType;
        private string[] calendarof;

        /// <summary>
        /// Maps short type name to full type name. Entries are only ever added, so repeated scans
        /// keep the first full name stored for a short name.
        /// </summary>
        private Dictionary<string, string> _calendarof = new Dictionary<string, string>();
      
        public IContextProvider GetContextProvider()
        {           
            return Provider; 
        }

        /// <summary>
        /// Currently Used Calendar
        /// </summary>
        [PropertyClassification(new string[] { "Select Calendar" }, "Calendar", 0)]
        [SelectStringEditor(nameof(CalendarOf), SelectStringEditorType.DropdownList, true), RequiredProperty("Calendar is Required Field")]
        public string CalendarType
        {
            get
            {
                return calendarType;
            }
            set
            {
                this.CreateCalendarType(value);
            }
        }


        /// <summary>
        /// Names of all Calendars
        /// </summary>
        [PropertyHidden(true)]
        public string[] CalendarOf
        {
            get
            {
                this.GetCalendarList();
                return this.calendarof;
            }
            set
            { 
                calendarof = value;          
            }
        }

        /// <summary>
        /// Subclasses are keyed by short name, so a second type with the same Name is skipped.
        /// DynamicSchedule is left out of the choices.
        /// </summary>
        void GetCalendarList()
        {
            var types = TypeUtilities.FindAllPublicTypes(typeof(JobScheduleCalendar));
            foreach (var type in types)
            {
                if (_calendarof.ContainsKey(type.Name) == false && type.Name != "DynamicSchedule")
                {
                    _calendarof.Add(type.Name, type.FullName);
                }
            }
            var list = new List<string>(_calendarof.Keys);
            this.calendarof = list.ToArray();
        }

        /// <summary>
        /// This function sets the value of Calendar of the specified Type, which we get in
        /// the type Parameter
        /// </summary>
        /// <param name="type">The name of the Calendar type</param>        
        void CreateCalendarType(string type)
        {
            if (type != null)
            {
                calendarType = type;               
                // An indexer lookup, so a name that GetCalendarList never added throws
                // KeyNotFoundException.
                var fullType = _calendarof[type];
                Calendar = (JobScheduleCalendar)Activator.CreateInstance(TypeUtilities.FindTypeByFullName(fullType, true));
               
                // The stored name is replaced by the new instance's ToString, so reading
                // CalendarType back can differ from the value that was set.
                calendarType = Calendar.ToString();                

                // Any earlier calendar's provider is removed first, so only the current Calendar
                // is exposed under CALENDAR_DATA.
                if (this.Provider.ProviderExists(CALENDAR_DATA))
                {
                    this.Provider.RemoveProvider(CALENDAR_DATA);
                }
                this.Provider.AddProvider(CALENDAR_DATA, new ReflectionContextProvider(this.Calendar));

            }
        }
    }
}
