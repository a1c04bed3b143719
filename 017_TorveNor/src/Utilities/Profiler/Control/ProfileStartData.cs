/*
 * Holds the settings for starting a profile run: a name, a summarizing threshold, a top-level-only
 * switch and a save flag, each tagged with the Profiler category, a label and an order value.
 */
#region

using TorveNor.Design.Properties;

#endregion

namespace TorveNor.Utilities.Profiler.Control
{
    public class ProfileStartData
    {
        /// <summary>
        /// The default name records the time the instance is created, from DateUtilities.Now()
        /// formatted by ToString().
        /// </summary>
        private string name = "Profile: " + DateUtilities.Now().ToString();
        private bool saveCurrent = false;
        /// <summary>
        /// Defaults to 5; its label says profile events shorter than this many milliseconds are
        /// summarized.
        /// </summary>
        private int _ignoreInsignificant = 5;
        /// <summary>
        /// Defaults to profiling only top-level service methods.
        /// </summary>
        private bool onlyProfileTopLevelServiceMethods = true;

        [PropertyClassification(new string[] {"Profiler"}, "Profile Name", 0)]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        [PropertyClassification(new string[] {"Profiler"}, "Summarize Profile Events Less Than (ms)", 2)]
        public int IgnoreInsignificant
        {
            get { return _ignoreInsignificant; }
            set { _ignoreInsignificant = value; }
        }
        
        [PropertyClassification(new string[] {"Profiler"}, "Only Profile Top Level Service Methods", 3)]
        public bool OnlyProfileTopLevelServiceMethods
        {
            get { return onlyProfileTopLevelServiceMethods; }
            set { onlyProfileTopLevelServiceMethods = value; }
        }
        
        [PropertyClassification(new string[] {"Profiler"}, "Save Current", 5)]
        public bool SaveCurrent
        {
            get { return saveCurrent; }
            set { saveCurrent = value; }
        }
    }
}
